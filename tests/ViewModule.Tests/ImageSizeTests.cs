/*
 * Checks the program's image size reducers with ImageSharp. IdPhotoUtil cuts a photo to a physical
 * or pixel size and aims for a byte limit, while ImageCompressor jobs are configured through
 * ConfigureOptions and run with Compress. Inputs are generated noise saved as PNG, which
 * compresses poorly and so makes the byte limits hard to meet. Results are checked by loading the
 * written file and reading its length, dimensions and detected format.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ViewModule.Enums;
using ViewModule.FileOperation.Implementations;
using ViewModule.Utils;
using static TestSetup;

public class ImageSizeTests
{
    /// <summary>
    /// Seeding with 1 makes every run draw the same noise; red and blue are random, and green is x
    /// + y truncated to a byte.
    /// </summary>
    private static Image<Rgb24> Noise(int width, int height)
    {
        var image = new Image<Rgb24>(width, height);
        var random = new Random(1);
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
            image[x, y] = new Rgb24((byte)random.Next(256), (byte)(x + y), (byte)random.Next(256));
        return image;
    }

    [Theory]
    [InlineData(".jpg", 40_000)]
    [InlineData(".png", 80_000)]
    [InlineData(".webp", 30_000)]
    public void IdPhoto_IsCutToTheMillimetreSizeAndFitsTheTargetBytes(string ext, long target)
    {
        var dir = NewDir("id");
        var input = Path.Combine(dir, "in.png");
        using (var image = Noise(600, 700)) image.SaveAsPng(input);
        var output = Path.Combine(dir, "out" + ext);

        // 25 x 35 mm at 300 dpi.
        Assert.True(IdPhotoUtil.CompressByPhysicalSizeMmAndTargetFileSize(input, output, 25, 35, target));

        // At 300 dpi, 25 / 25.4 × 300 = 295.3 and 35 / 25.4 × 300 = 413.4, which the expected 295
        // × 413 pixels match; the file must be non-empty and at most target bytes.
        Assert.InRange(new FileInfo(output).Length, 1, target);
        using var result = Image.Load(output);
        Assert.Equal((295, 413), (result.Width, result.Height));
    }

    [Fact]
    public void IdPhoto_ThatCannotFit_KeepsItsSizeAndStillWritesTheSmallestFile()
    {
        var dir = NewDir("id");
        var input = Path.Combine(dir, "in.png");
        using (var image = Noise(400, 400)) image.SaveAsPng(input);
        var output = Path.Combine(dir, "out.jpg");

        // A limit of 500 bytes is out of reach here, so the call returns false, but the output is
        // still written at exactly 300 × 400.
        Assert.False(IdPhotoUtil.CompressByPixelSizeAndTargetFileSize(input, output, 300, 400, 500));

        using var result = Image.Load(output);
        Assert.Equal((300, 400), (result.Width, result.Height));
    }

    [Theory]
    [InlineData(ImageFormat.Jpg, 10u)]
    [InlineData(ImageFormat.Png, 20u)]
    public async Task ImageJob_SpecifiedSize_LowersQualityThenSizeUntilTheFileFits(ImageFormat format, uint maxKb)
    {
        var dir = NewDir("img");
        var input = Path.Combine(dir, "in.png");
        using (var image = Noise(800, 600)) image.SaveAsPng(input);
        var compressor = new ImageCompressor();
        compressor.ConfigureOptions(o =>
        {
            o.SourceNames = [input];
            o.Output = dir;
            o.CompressMode = ImageCompressMode.SpecifySize;
            o.ImageFormat = format;
            // Value is the limit in KB and is checked below as maxKb × 1024 bytes, for example 10
            // KB = 10,240 bytes.
            o.Value = maxKb;
            return o;
        });

        await compressor.Compress();

        var output = Assert.Single(compressor.Option.SuccessNames);
        // The extension is the format's name in lower case, such as .jpg or .png.
        Assert.EndsWith("." + format.ToString().ToLower(), output);
        Assert.InRange(new FileInfo(output).Length, 1, maxKb * 1024);
        using var result = Image.Load(output);
        // Both sides must end up smaller than 800 × 600, so meeting the limit required the
        // dimensions to shrink.
        Assert.True(result.Width < 800 && result.Height < 600);
    }

    [Theory]
    // Lossless is WebP only; smart compression keeps the png's own format.
    [InlineData(ImageCompressMode.Lossless, ".webp")]
    [InlineData(ImageCompressMode.SmartCompression, ".png")]
    public async Task ImageJob_TheOutputsExtension_NamesItsFormat(ImageCompressMode mode, string ext)
    {
        var dir = NewDir("img");
        var input = Path.Combine(dir, "in.png");
        using (var image = Noise(80, 60)) image.SaveAsPng(input);
        var compressor = new ImageCompressor();
        compressor.ConfigureOptions(o =>
        {
            o.SourceNames = [input];
            o.Output = dir;
            o.CompressMode = mode;
            return o;
        });

        await compressor.Compress();

        var output = Assert.Single(compressor.Option.SuccessNames);
        Assert.EndsWith(ext, output);
        // DetectFormat reads the file's content, so this checks that the real encoding matches the
        // extension rather than just the name.
        Assert.Contains(ext.TrimStart('.'), Image.DetectFormat(output).FileExtensions);
    }

    [Fact]
    public async Task ImageJob_OnAFileThatIsNoPicture_IsReportedFailed()
    {
        var input = Path.Combine(NewDir("img"), "in.png");
        // Plain text saved under a .png name cannot be decoded as an image.
        File.WriteAllText(input, "no picture");
        var done = new List<bool>();
        var errors = new List<Exception>();
        var compressor = new ImageCompressor();
        compressor.ConfigureOptions(o =>
        {
            o.SourceNames = [input];
            o.Output = Path.GetDirectoryName(input);
            o.CompressMode = ImageCompressMode.SmartCompression;
            o.OperationCompleted = done.Add;
            o.Exception = errors.Add;
            return o;
        });

        await compressor.Compress();

        // OperationCompleted fires once with false, and exactly one exception is reported.
        Assert.Equal([false], done);
        Assert.Single(errors);
    }
}
