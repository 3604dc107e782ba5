using Microsoft.Win32;
using TorlaVex;
using TorlaVex.Extensions;

namespace ViewModule.Utils;

public static class PreviewUtil
{
    /// <summary>
    /// The shell extension slot under which Explorer looks up a file type's preview handler.
    /// </summary>
    private const string PreviewHandlerKey = @"shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";

    /// <summary>
    /// Removes the preview handler entries of this program's archive ProgIDs (register prefix +
    /// extension) from the current user's classes, so Explorer's preview pane no longer opens
    /// archives through this program. Other programs' entries are left alone.
    /// </summary>
    public static void UninstallPreviewHandler()
    {
        using var classes = Registry.CurrentUser.OpenSubKey(@"Software\Classes", true);
        if (classes is null) return;
        var prefix = AppInfo.Instance.Platform.GetRegisterPrefix();
        foreach (var ext in Common.Const.Format.AssociationFormat)
            classes.DeleteSubKeyTree($@"{prefix}{ext}\{PreviewHandlerKey}", false);
    }
}
