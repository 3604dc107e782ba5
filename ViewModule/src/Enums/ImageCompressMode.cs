/*
 * Five image compression modes; SmartCompression is the zero default.
 */
namespace ViewModule.Enums;

public enum ImageCompressMode
{
    SmartCompression,
    Lossless,
    ProportionalCompression,
    SpecifyPixels,
    SpecifySize
}
