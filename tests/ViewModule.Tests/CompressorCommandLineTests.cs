/*
 * Checks the 7-Zip add command that Compressor builds by calling its private GetCommandLineParam
 * through reflection and comparing the returned command line and package path with expected text.
 * Each case first creates a real source file or folder, because the package name is derived from
 * it.
 */
using System.Reflection;
using ViewModule.FileOperation.Implementations;
using ViewModule.FileOperation.Options;
using ViewModule.Models;
using static TestSetup;

public class CompressorCommandLineTests
{
    /// <summary>
    /// Invoke returns object, which is cast to the method's tuple of command line and package path;
    /// TestSetup.Compressor binds the given options.
    /// </summary>
    private static (string CommandLine, string Package) CommandLine(CompressionOptions options) =>
        ((string, string))typeof(Compressor).GetMethod("GetCommandLineParam", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(Compressor(options), null)!;

    /// <summary>
    /// Gz and bz2 become the 7-Zip type names gzip and bzip2, and a.txt gives a.gz while data.gz
    /// gives data.gz.xz. A quote in the password is doubled inside -p"...", and 4.38 G becomes
    /// -v4485M since 4.38 × 1024 = 4485.12. An empty or 0 volume, an empty password and a missing
    /// level (-1) each leave their switch out.
    /// </summary>
    [Theory]
    [InlineData("a.txt", "gz", 9, null, null, null, false, "-tgzip", "a.gz", " -mx9")]
    [InlineData("a.txt", "bz2", 5, null, null, null, false, "-tbzip2", "a.bz2", " -mx5")]
    [InlineData("data.gz", "xz", 1, null, null, null, false, "-txz", "data.gz.xz", " -mx1")]
    [InlineData("a.txt", "7z", 9, "100", "M", "p\"w", true, "-t7z", "a.7z", " -v100M -mx9 -p\"p\"\"w\" -sdel")]
    [InlineData("a.txt", "zip", -1, "4.38", "G", "", false, "-tzip", "a.zip", " -v4485M")]
    [InlineData("a.txt", "zip", 9, "", "M", null, false, "-tzip", "a.zip", " -mx9")]
    [InlineData("folder", "tar", -1, "0", "K", null, false, "-ttar", "folder.tar", "")]
    public void BuildsThe7ZipAddCommand(string source, string format, int level, string? volume, string? unit, string? password,
        bool deleteSource, string type, string package, string switches)
    {
        var dir = NewDir("cmd");
        var path = Path.Combine(dir, source);
        if (source == "folder") Directory.CreateDirectory(path);
        else File.WriteAllText(path, "x");

        var result = CommandLine(new CompressionOptions
        {
            SourceNames = [path], Output = dir, CompressFormat = new CompressFormat { Name = format },
            CompressLevel = level < 0 ? null : new CompressLevel { Level = level },
            VolumeSize = volume, VolumeUnit = new VolumeUnit { Description = unit }, Password = password, DeleteSourceFile = deleteSource
        });

        var expectedPackage = Path.Combine(dir, package);
        Assert.Equal(expectedPackage, result.Package);
        // Every command carries the same fixed switches -y -bsp1 -bse1 -bso1 -mmt12, followed by
        // volume, level, password and -sdel in that order.
        Assert.Equal($"a {type} \"{expectedPackage}\" \"{path}\" -y -bsp1 -bse1 -bso1 -mmt12{switches}", result.CommandLine);
    }

    [Fact]
    public void TakenPackageName_IsMadeUnique()
    {
        var dir = NewDir("cmd");
        var source = Path.Combine(dir, "a.txt");
        File.WriteAllText(source, "x");
        // A file already occupies the plain name a.zip, so a different name must be chosen.
        File.WriteAllText(Path.Combine(dir, "a.zip"), "taken");

        var package = CommandLine(new CompressionOptions
        {
            SourceNames = [source], Output = dir, CompressFormat = new CompressFormat { Name = "zip" }
        }).Package;

        // The new name stays in the same folder, starts with the source's name, keeps .zip, and
        // does not yet exist on disk.
        Assert.NotEqual(Path.Combine(dir, "a.zip"), package);
        Assert.Equal(dir, Path.GetDirectoryName(package));
        Assert.StartsWith("a", Path.GetFileName(package));
        Assert.EndsWith(".zip", package);
        Assert.False(File.Exists(package));
    }
}
