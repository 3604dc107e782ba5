namespace Common.Models;

/// <summary>
/// Code page used for the file names inside an archive. Code is the Windows code page number as
/// text; empty means the archiver's default.
/// </summary>
public class ArchiveLanguage
{
    public string Code { get; set; }

    public string Description { get; set; }
}
