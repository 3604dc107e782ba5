namespace Common.Const;

/// <summary>
/// File extensions, each with its leading dot, that the program opens or offers.
/// </summary>
public static class Format
{
    /// <summary>Archive formats 7-Zip opens.</summary>
    public static readonly string[] SupportDecompressFormat =
    [
        ".zip", ".7z", ".rar", ".tar", ".gz", ".tgz", ".bz2", ".tbz2", ".xz", ".txz", ".tar.gz", ".tar.bz2", ".tar.xz",
        ".iso", ".cab", ".arj", ".lzh", ".lzma", ".z", ".wim", ".001"
    ];

    /// <summary>Archive formats the settings screen can register with this program.</summary>
    public static readonly string[] AssociationFormat =
    [
        ".zip", ".7z", ".rar", ".tar", ".gz", ".tgz", ".bz2", ".xz", ".iso", ".cab", ".arj", ".lzh", ".wim"
    ];

    /// <summary>The common archive formats suggested when this program becomes the default.</summary>
    public static readonly string[] ExtDefaultAppSuggest = [".zip", ".7z", ".rar", ".tar", ".gz"];

    public static readonly string[] SupportImageFormat = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp"];

    public static readonly string[] SupportPptFormat = [".pptx"];

    public static readonly string[] SupportDocFormat = [".docx"];
}
