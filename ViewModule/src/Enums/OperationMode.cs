/*
 * Seventeen operation kinds; None is zero, so an unset field reads as None.
 */
namespace ViewModule.Enums;

public enum OperationMode
{
    None,
    FilePreview,
    DesktopDeCompress,
    DeCompressTo,
    DeCompressHere,
    DeCompressToCustom,
    Compress,
    CompressNow,
    UnzipNow,
    ModuleDeCompressTo,
    ModuleCompress,
    PreviewUnzipNow,
    ImageCompress,
    VideoCompress,
    PdfCompress,
    WordCompress,
    PptCompress
}
