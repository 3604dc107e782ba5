using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ViewModule.Utils;

/// <summary>
/// File helpers: reveal files in Explorer, check and hash plugin zips, clear folders.
/// </summary>
public static class FileUtil
{
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr ILCreateFromPathW(string path);

    [DllImport("shell32.dll")]
    private static extern void ILFree(IntPtr pidl);

    [DllImport("shell32.dll")]
    private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint count, IntPtr[] items, uint flags);

    /// <summary>
    /// Opens Explorer on the file's folder with the file selected.
    /// </summary>
    public static void FocusFile(string path)
    {
        Process.Start("explorer.exe", $"/select,\"{path}\"");
    }

    /// <summary>
    /// Opens one Explorer window per folder with the given files selected; paths that do not exist
    /// are skipped.
    /// </summary>
    public static void FocusFiles(string[] paths)
    {
        foreach (var group in paths.Where(p => File.Exists(p) || Directory.Exists(p))
                     .GroupBy(p => Path.GetDirectoryName(Path.GetFullPath(p))))
        {
            var folder = ILCreateFromPathW(group.Key);
            var items = group.Select(ILCreateFromPathW).Where(p => p != IntPtr.Zero).ToArray();
            try
            {
                SHOpenFolderAndSelectItems(folder, (uint)items.Length, items, 0);
            }
            finally
            {
                foreach (var item in items) ILFree(item);
                ILFree(folder);
            }
        }
    }

    /// <summary>
    /// True when the file opens as a zip and lists at least one entry.
    /// </summary>
    public static bool IsZipFileValid(string path)
    {
        try
        {
            using var zip = ZipFile.OpenRead(path);
            return zip.Entries.Count > 0;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Deletes every file and subfolder inside the folder, read-only ones included; the folder
    /// itself stays. A file in use is left where it is.
    /// </summary>
    public static void ForceDeleteAllFiles(string folder)
    {
        if (!Directory.Exists(folder)) return;
        foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
        {
            try
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
            }
        }
        foreach (var dir in Directory.GetDirectories(folder))
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
            }
        }
    }

    /// <summary>
    /// The file's hash as lower-case hex; the algorithm is disposed afterwards.
    /// </summary>
    public static string ComputedHash(string path, HashAlgorithm algorithm)
    {
        using (algorithm)
        using (var stream = File.OpenRead(path))
            return Convert.ToHexStringLower(algorithm.ComputeHash(stream));
    }
}
