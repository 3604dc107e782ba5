using System.IO;

namespace PluginCommon.Extensions;

public static class DirectoryExtension
{
    /// <summary>Creates the folder when missing and returns the same path.</summary>
    public static string CreateDirectory(this string path)
    {
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// A path no file or folder takes yet: "name.ext", else "name(1).ext", "name(2).ext", ...
    /// </summary>
    public static string GenerateUniqueFileName(this string pathWithoutExt, string ext)
    {
        var path = pathWithoutExt + ext;
        for (var i = 1; File.Exists(path) || Directory.Exists(path); i++)
            path = $"{pathWithoutExt}({i}){ext}";
        return path;
    }
}
