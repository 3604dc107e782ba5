using Microsoft.Win32;

namespace ViewModule.Utils;

public static class PreviewUtil
{
    /// <summary>
    /// The shell extension slot under which Explorer looks up a file type's preview handler.
    /// </summary>
    private const string PreviewHandlerKey = @"shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";

    /// <summary>
    /// Removes the preview handler entries of the archive types from the current user's classes,
    /// so Explorer's preview pane no longer opens archives through this program. Entries of the
    /// whole machine are left alone.
    /// </summary>
    public static void UninstallPreviewHandler()
    {
        using var classes = Registry.CurrentUser.OpenSubKey(@"Software\Classes", true);
        if (classes is null) return;
        foreach (var ext in Common.Const.Format.AssociationFormat)
            classes.DeleteSubKeyTree($@"{ext}\{PreviewHandlerKey}", false);
    }
}
