using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace ViewModule.Utils;

/// <summary>
/// ID photos: cut to the exact size (centre kept, no stretching), then encoded in at most the
/// target bytes by lowering the quality only. The output's extension picks the format.
/// </summary>
public static class IdPhotoUtil
{
    /// <summary>
    /// False when even the lowest quality is larger than targetBytes; that smallest file is still
    /// written.
    /// </summary>
    public static bool CompressByPixelSizeAndTargetFileSize(string input, string output, int pixelWidth, int pixelHeight, long targetBytes)
    {
        using var image = Image.Load(input);
        image.Mutate(p => p.Resize(new ResizeOptions { Size = new Size(pixelWidth, pixelHeight), Mode = ResizeMode.Crop }));
        return ImageSharpUtil.SaveToSize(image, output, targetBytes, false);
    }

    /// <summary>
    /// Millimetres are turned into pixels at 300 dpi, e.g. 25 x 35 mm gives 295 x 413 px.
    /// </summary>
    public static bool CompressByPhysicalSizeMmAndTargetFileSize(string input, string output, int mmWidth, int mmHeight, long targetBytes)
        => CompressByPixelSizeAndTargetFileSize(input, output, (int)Math.Round(UnitUtil.MillimetersToPixels(mmWidth)),
            (int)Math.Round(UnitUtil.MillimetersToPixels(mmHeight)), targetBytes);
}
