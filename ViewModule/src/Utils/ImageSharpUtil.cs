using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Webp;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Processing.Processors.Quantization;

namespace ViewModule.Utils;

public static class ImageSharpUtil
{
    /// <summary>
    /// Each encoding step is smaller than the one before it.
    /// </summary>
    private const int Steps = 10;

    /// <summary>
    /// Writes the picture to output (format by its extension) in at most maxBytes, lowering the
    /// quality and then the size by a tenth at a time. Something is always written; false means
    /// even the smallest try (under 32 pixels on a side) did not fit.
    /// </summary>
    public static Task<bool> CompressImageToSizeAsync(Image img, string output, uint maxBytes)
        => Task.Run(() => SaveToSize(img, output, maxBytes, true));

    /// <summary>
    /// Without shrink only the quality is lowered and the pixel size stays as it is.
    /// </summary>
    internal static bool SaveToSize(Image img, string output, long maxBytes, bool shrink)
    {
        var ext = Path.GetExtension(output).ToLowerInvariant();
        using var image = img.Clone(_ => { });
        while (true)
        {
            byte[] data = null;
            for (var step = 0; step < Steps; step++)
            {
                using var stream = new MemoryStream();
                image.Save(stream, GetEncoder(ext, step));
                data = stream.ToArray();
                if (data.Length <= maxBytes) break;
            }

            var fits = data.Length <= maxBytes;
            if (fits || !shrink || image.Width < 32 || image.Height < 32)
            {
                File.WriteAllBytes(output, data);
                return fits;
            }

            image.Mutate(p => p.Resize(image.Width * 9 / 10, image.Height * 9 / 10));
        }
    }

    /// <summary>
    /// Step 0 is the best quality: JPEG and WebP go from quality 90 down to 9, PNG from a full
    /// colour best compression to palettes of 256 down to 2 colours, GIF from 256 colours down.
    /// Other formats have a single setting.
    /// </summary>
    private static IImageEncoder GetEncoder(string ext, int step)
    {
        var quality = 90 - step * 9;
        var colors = Math.Max(2, 512 >> step);
        return ext switch
        {
            ".jpg" or ".jpeg" => new JpegEncoder { Quality = quality },
            ".webp" => new WebpEncoder { FileFormat = WebpFileFormatType.Lossy, Quality = quality },
            ".png" when step == 0 => new PngEncoder { CompressionLevel = PngCompressionLevel.BestCompression },
            ".png" => new PngEncoder
            {
                ColorType = PngColorType.Palette, CompressionLevel = PngCompressionLevel.BestCompression,
                Quantizer = new WuQuantizer(new QuantizerOptions { MaxColors = colors })
            },
            ".gif" => new GifEncoder { Quantizer = new WuQuantizer(new QuantizerOptions { MaxColors = Math.Min(256, colors) }) },
            _ => Configuration.Default.ImageFormatsManager.FindEncoder(
                     Configuration.Default.ImageFormatsManager.FindFormatByFileExtension(ext.TrimStart('.')))
                 ?? throw new NotSupportedException(ext)
        };
    }
}
