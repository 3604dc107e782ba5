using System.Runtime.CompilerServices;
using Common.Models;
using Prism.Ioc;
using ViewModule.FileOperation.Implementations;
using ViewModule.FileOperation.Options;
using ViewModule.Models;

/// <summary>
/// Runs once when the test assembly loads: the program's data folder goes to a temp folder, the
/// machine's 7-Zip is linked as the program's SevenZip/x64/7z.exe (the path SevenZip picks on a
/// 64-bit OS), and the container holds what the tested paths resolve.
/// </summary>
public static class TestSetup
{
    public static ContainerExtension Container { get; } = new();

    private static readonly string Root = Path.Combine(Path.GetTempPath(), "ViewModule.Tests");

    [ModuleInitializer]
    internal static void Init()
    {
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewDir("data"));
        var sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SevenZip", "x64", "7z.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(sevenZip)!);
        if (!File.Exists(sevenZip))
            File.CreateSymbolicLink(sevenZip, "/usr/bin/7zz");
        ContainerLocator.SetContainerExtension(Container);
        Container.RegisterInstance(new AppSettingInfo { IsExplore = false });
    }

    public static string NewDir(string name)
    {
        var dir = Path.Combine(Root, $"{name}-{Guid.NewGuid():N}");
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Files of random bytes, named f0.bin, f1.bin ... in a new folder.</summary>
    public static string[] RandomFiles(int count, int size)
    {
        var dir = NewDir("src");
        return Enumerable.Range(0, count).Select(i =>
        {
            var path = Path.Combine(dir, $"f{i}.bin");
            var data = new byte[size];
            Random.Shared.NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }).ToArray();
    }

    public static Compressor Compressor(CompressionOptions options)
    {
        var compressor = new Compressor();
        compressor.ConfigureOptions(_ => options);
        return compressor;
    }

    /// <summary>Compresses through the program's Compressor; returns the archive (the first part when split).</summary>
    public static async Task<string> CompressAsync(string[] sources, string format, string password = null, string volume = null, string unit = null, string output = null)
    {
        var compressor = Compressor(new CompressionOptions
        {
            SourceNames = sources, Output = output ?? NewDir("out"), CompressFormat = new CompressFormat { Name = format },
            Password = password, VolumeSize = volume, VolumeUnit = new VolumeUnit { Description = unit },
            CompressLevel = new CompressLevel { Level = 1 }
        });
        await compressor.Compress();
        return compressor.Option.Output + (volume is null ? "" : ".001");
    }

    /// <summary>Extracts through the program's Decompressor, answering password prompts in turn.</summary>
    public static async Task<DeCompressionOptions> DecompressAsync(string archive, string output, params string[] passwords)
    {
        var asked = 0;
        var options = new DeCompressionOptions
        {
            SourceNames = [archive], Output = output, IsExplore = false,
            ValidatePassword = _ => ValueTask.FromResult(passwords[Math.Min(asked++, passwords.Length - 1)])
        };
        return await DecompressAsync(options);
    }

    public static async Task<DeCompressionOptions> DecompressAsync(DeCompressionOptions options)
    {
        var decompressor = new Decompressor();
        decompressor.ConfigureOptions(_ => options);
        await decompressor.Decompress();
        return options;
    }
}
