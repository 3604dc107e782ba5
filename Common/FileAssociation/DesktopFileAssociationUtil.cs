using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace FileAssociation;

/// <summary>
/// Registers archive extensions to this program for the current user (HKCU\Software\Classes):
/// one ProgID per extension, named prefix + extension, e.g. "TorlaVexZip_x.zip".
/// </summary>
public static class DesktopFileAssociationUtil
{
    private const string ClassesKey = @"Software\Classes";
    private const int ShcneAssocChanged = 0x08000000;
    private const uint ShcnfIdList = 0;

    [DllImport("shell32.dll")]
    private static extern void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2);

    /// <summary>
    /// Points each extension at its ProgID, which opens the file with exePath. The icon is
    /// iconsDir/{extension without dot}.ico when that file exists, else the program's own.
    /// </summary>
    public static void SetAssociation(string prefix, string exePath, string iconsDir, string[] exts)
    {
        if (exts == null) return;
        using var classes = Registry.CurrentUser.CreateSubKey(ClassesKey);
        foreach (var ext in exts)
        {
            var progId = prefix + ext;
            using (var progKey = classes.CreateSubKey(progId))
            {
                progKey.SetValue(string.Empty, ext.TrimStart('.').ToUpper() + " Archive");
                var icon = Path.Combine(iconsDir ?? string.Empty, ext.TrimStart('.') + ".ico");
                using (var iconKey = progKey.CreateSubKey("DefaultIcon"))
                    iconKey.SetValue(string.Empty, File.Exists(icon) ? $"\"{icon}\"" : $"\"{exePath}\",0");
                using (var commandKey = progKey.CreateSubKey(@"shell\open\command"))
                    commandKey.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
            }

            using var extKey = classes.CreateSubKey(ext);
            extKey.SetValue(string.Empty, progId);
            using var openWith = extKey.CreateSubKey("OpenWithProgids");
            openWith.SetValue(progId, Array.Empty<byte>(), RegistryValueKind.None);
        }
    }

    /// <summary>
    /// Removes the ProgIDs of the given extensions and unlinks the extensions that point at
    /// them. Extensions owned by another program keep their default.
    /// </summary>
    public static void CancelAssociation(string prefix, string[] exts)
    {
        if (exts == null) return;
        using var classes = Registry.CurrentUser.CreateSubKey(ClassesKey);
        foreach (var ext in exts)
        {
            var progId = prefix + ext;
            classes.DeleteSubKeyTree(progId, false);
            using var extKey = classes.OpenSubKey(ext, true);
            if (extKey == null) continue;
            if (extKey.GetValue(string.Empty) as string == progId)
                extKey.DeleteValue(string.Empty, false);
            using var openWith = extKey.OpenSubKey("OpenWithProgids", true);
            openWith?.DeleteValue(progId, false);
        }
    }

    /// <summary>Tells the shell that associations changed, so Explorer redraws the icons.</summary>
    public static void FlushIcons() => SHChangeNotify(ShcneAssocChanged, ShcnfIdList, IntPtr.Zero, IntPtr.Zero);
}
