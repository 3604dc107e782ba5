namespace Common.Models;

/// <summary>
/// One entry of the remote Config/version.json list: a released version, its notes and where to
/// download it.
/// </summary>
public class VersionCompair
{
    public string Version { get; set; }

    public string Content { get; set; }

    public string Url { get; set; }
}
