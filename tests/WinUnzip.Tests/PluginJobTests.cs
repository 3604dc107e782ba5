using System.Diagnostics;
using System.IO.Compression;
using Newtonsoft.Json;
using PluginCommon.Enums;
using PluginCommon.Options;
using Prism.Ioc;
using Prism.Regions;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using ViewModule;
using ViewModule.Enums;
using ViewModule.Plugin;
using ViewModule.Plugin.Implements;
using ViewModule.ViewModels;
using static TestSetup;

// The home screen's first load reads the command line that CommandLineTests sets, and the jobs
// share one file server: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The home screen's first load: it reads Config/plugin_match.json from the file server and hands
/// the Pdf, Ppt and Word plugins their entries.
/// </summary>
public class HomeLoaded
{
    public HomeLoaded()
    {
        ApplicationInfo.Instance.Args = null;
        ApplicationInfo.Instance.CommandData = null;
        Container.Resolve<ZipViewModel>().LoadedCommand.ExecuteAsync(null).GetAwaiter().GetResult();
    }
}

public class PluginJobTests : IClassFixture<HomeLoaded>
{
    [Fact]
    public async Task APdf_GetsSmaller()
    {
        var pdf = Path.Combine(NewDir("src"), "scan.pdf");
        // A 2-inch page holding a 600x600 grey noise picture (300 dpi), stored losslessly.
        Run("gs", "-q", "-dSAFER", "-sDEVICE=pdfwrite", "-dAutoFilterGrayImages=false", "-dGrayImageFilter=/FlateEncode",
            "-o", pdf, "-c", "<< /PageSize [144 144] >> setpagedevice 144 144 scale /s 600 string def " +
                             "600 600 8 [600 0 0 -600 0 600] { 0 1 599 { s exch rand -16 bitshift 255 and put } for s } image showpage");

        var output = await ExecuteAsync("Pdf", new PdfPluginOption(), pdf);

        Assert.InRange(new FileInfo(output).Length, 1, new FileInfo(pdf).Length / 2);
        Assert.Equal("%PDF"u8.ToArray(), File.ReadAllBytes(output)[..4]);
    }

    [Fact]
    public async Task ADocxWithALargePicture_GetsSmaller()
    {
        var docx = Path.Combine(NewDir("src"), "report.docx");
        var noise = new byte[2000 * 1000 * 3];
        new Random(1).NextBytes(noise);
        using (var package = ZipFile.Open(docx, ZipArchiveMode.Create))
        {
            Write(package, "[Content_Types].xml", """<?xml version="1.0"?><Types xmlns="http://schemas.openxmlformats.org/package/2006/content-types"><Default Extension="jpeg" ContentType="image/jpeg"/><Override PartName="/word/document.xml" ContentType="application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml"/></Types>""");
            Write(package, "word/document.xml", """<w:document xmlns:w="http://schemas.openxmlformats.org/wordprocessingml/2006/main"><w:body><w:p/></w:body></w:document>""");
            using var picture = Image.LoadPixelData<Rgb24>(noise, 2000, 1000);
            using var stream = package.CreateEntry("word/media/image1.jpeg").Open();
            picture.SaveAsJpeg(stream, new JpegEncoder { Quality = 100 });
        }

        var output = await ExecuteAsync("Word", new WordPluginOption(), docx);

        Assert.InRange(new FileInfo(output).Length, 1, new FileInfo(docx).Length / 2);
        using var result = ZipFile.OpenRead(output);
        Assert.Equal(["[Content_Types].xml", "word/document.xml", "word/media/image1.jpeg"], result.Entries.Select(e => e.FullName));
    }

    [Fact]
    public async Task AVideo_IsReEncodedAtTheChosenResolution()
    {
        var video = Path.Combine(NewDir("src"), "clip.avi");
        Run("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "testsrc=duration=1:size=320x240:rate=10", video);
        // As the video screen does before each run.
        Container.Resolve<IPlugin>("Video").PluginInfos = ApplicationInfo.Instance.PluginConfig?.Video;

        var output = await ExecuteAsync("Video", new VideoPluginOption
        {
            Resolution = ResolutionMode.流畅, BitrateMode = BitrateMode.Kbps500, Format = VideoFormat.MP4
        }, video);

        Assert.EndsWith(".mp4", output);
        Assert.Equal("640,360", Run("ffprobe", "-v", "error", "-select_streams", "v:0", "-show_entries",
            "stream=width,height", "-of", "csv=p=0", output));
    }

    [Fact]
    public async Task TheIdPhoto_ComesBackWithTheChosenBackground()
    {
        var photo = Path.Combine(NewDir("src"), "photo.png");
        using (var image = new Image<Rgba32>(120, 160, new Rgba32(235, 235, 235)))
        {
            // The person: a dark block from the middle down to the bottom edge.
            for (var y = 50; y < 160; y++)
            for (var x = 35; x < 85; x++)
                image[x, y] = new Rgba32(40, 30, 30);
            image.SaveAsPng(photo);
        }

        string target = null;
        var option = new IdPhotoPluginOption
        {
            OutExtension = ".png", BackgroundColor = "#3399FF", Output = NewDir("out"), SourcePaths = [photo],
            ItemCompleted = (ok, _, result) => target = ok ? result : null
        };
        // As the ID-photo screen does it: check, download when the check fails, then run.
        var plugin = Container.Resolve<IPlugin>("IdPhoto");
        plugin.PluginInfos = ApplicationInfo.Instance.PluginConfig?.IdPhoto;
        Assert.False(await plugin.Validate());
        Assert.True(await plugin.LoadedResourceAsync(option));
        await plugin.Run(option);

        using var changed = Image.Load<Rgba32>(target);
        Assert.Equal(new Rgba32(0x33, 0x99, 0xFF), changed[0, 0]);
        Assert.Equal(new Rgba32(40, 30, 30), changed[60, 100]);
    }

    [Theory]
    [InlineData(true)] // the served zip gained an entry after the config was read
    [InlineData(false)] // the served file is no zip
    public async Task APluginZipWhoseHashDoesNotMatch_IsRefusedAndRemoved(bool zip)
    {
        var served = Path.Combine(Served, "windows-zip", "Plugins", "PptImplement_v1.0.0.zip");
        if (zip)
        {
            File.Copy(Path.Combine(CdnContent, "windows-zip", "Plugins", "PptImplement_v1.0.0.zip"), served, true);
            using var package = ZipFile.Open(served, ZipArchiveMode.Update);
            package.CreateEntry("extra.txt");
        }
        else File.WriteAllText(served, "not a zip");
        var plugin = (DocumentCompress)Container.Resolve<IPlugin>("Ppt");
        bool? completed = null;
        var option = new PptPluginOption
        {
            SourcePaths = [Path.Combine(NewDir("src"), "slides.pptx")], OperationCompleted = b => completed = b
        };

        await plugin.ExecuteAsync(option);

        Assert.Null(completed);
        Assert.Empty(Directory.EnumerateFileSystemEntries(plugin.WorkSpace));
    }

    [Fact]
    public async Task AValidZip_IsExtractedThoughTheExtractFolderHoldsOtherFiles()
    {
        // Another plugin extracted into the same workspace before.
        var plugin = new PdfCompress { WorkSpace = NewDir("ws"), PluginInfos = ApplicationInfo.Instance.PluginConfig?.Pdf };
        File.Copy(Path.Combine(CdnContent, "windows-zip", "Plugins", plugin.PluginName + ".zip"),
            Path.Combine(plugin.WorkSpace, plugin.PluginName + ".zip"));
        Directory.CreateDirectory(Path.Combine(plugin.WorkSpace, "Extract"));
        File.WriteAllText(Path.Combine(plugin.WorkSpace, "Extract", "WordImplement.dll"), "");

        Assert.True(await plugin.Validate());
        Assert.True(File.Exists(plugin.LoadedLibrary));
    }

    /// <summary>
    /// Runs the job through ExecuteAsync into a new folder, starting from an empty workspace, and
    /// returns the one file written. The downloaded plugin is kept and passes the next check.
    /// </summary>
    private static async Task<string> ExecuteAsync(string name, BasePluginOption option, string source)
    {
        var plugin = (DocumentCompress)Container.Resolve<IPlugin>(name);
        Assert.False(Directory.Exists(plugin.WorkSpace) && Directory.EnumerateFileSystemEntries(plugin.WorkSpace).Any());
        var errors = new List<string>();
        bool? completed = null;
        option.SourcePaths = [source];
        option.Output = NewDir("out");
        option.Error = errors.Add;
        option.OperationCompleted = b => completed = b;

        await plugin.ExecuteAsync(option);

        Assert.True(completed, string.Join("; ", errors));
        Assert.True(File.Exists(plugin.LoadedLibrary));
        Assert.True(await plugin.Validate());
        return Assert.Single(option.SuccessFiles);
    }

    private static void Write(ZipArchive package, string name, string text)
    {
        using var writer = new StreamWriter(package.CreateEntry(name).Open());
        writer.Write(text);
    }

    /// <summary>Runs the program to its end and returns its output.</summary>
    private static string Run(string program, params string[] arguments)
    {
        var info = new ProcessStartInfo(program) { RedirectStandardOutput = true };
        foreach (var argument in arguments) info.ArgumentList.Add(argument);
        using var process = Process.Start(info)!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output.Trim();
    }
}

public class BannerTests
{
    [Theory]
    // Today's entry after one that has ended.
    [InlineData("Spring -40 -30|Double11 -1 1", BannerType.Double11)]
    // Two entries hold today: the list order decides.
    [InlineData("Coupon618 -5 5|Double12 -1 1", BannerType.Coupon618)]
    // Both ends count, and the name's case does not matter.
    [InlineData("school 0 0", BannerType.School)]
    // An end before the start is read as the next year's.
    [InlineData("EndYear -10 -20", BannerType.EndYear)]
    public async Task TheBanner_IsTheFirstEntryHoldingToday(string entries, BannerType expected)
    {
        var today = DateTime.Now.Date;
        File.WriteAllText(Path.Combine(Served, "windows-zip", "Config", "banner.json"), JsonConvert.SerializeObject(
            entries.Split('|').Select(e => e.Split(' ')).Select(e => new
            {
                Name = e[0], Enable = true, Start = today.AddDays(int.Parse(e[1])).ToString("s"),
                End = today.AddDays(int.Parse(e[2])).ToString("s")
            })));

        var zip = new ZipViewModel(Container.Resolve<IRegionManager>(), Container.Resolve<IHttpClientFactory>());

        // The constructor starts the fetch without awaiting it.
        for (var i = 0; i < 250 && zip.BannerType == BannerType.None; i++) await Task.Delay(20);
        Assert.Equal(expected, zip.BannerType);
    }
}
