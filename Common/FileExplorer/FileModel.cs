namespace TorlaVexZip.FileExplorer.Model;

/// <summary>
/// One file or folder shown in the file manager's list.
/// </summary>
public class FileModel
{
    public string Name { get; set; }

    public string FullPath { get; set; }

    public bool IsDirectory { get; set; }

    /// <summary>Size in bytes.</summary>
    public long Size { get; set; }

    public DateTime LastWriteTime { get; set; }
}
