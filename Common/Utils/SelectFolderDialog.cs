using Microsoft.Win32;

namespace Common.Utils;

/// <summary>
/// Folder picker over WPF's OpenFolderDialog.
/// </summary>
public class SelectFolderDialog
{
    /// <summary>The chosen folder, after ShowDialog returned true.</summary>
    public string Folder { get; private set; }

    public bool ShowDialog()
    {
        var dialog = new OpenFolderDialog();
        if (dialog.ShowDialog() != true) return false;
        Folder = dialog.FolderName;
        return true;
    }
}
