namespace Common.Enums;

/// <summary>
/// Where an archive is decompressed: into a folder named after the archive (the default), or
/// straight into the archive's own folder.
/// </summary>
public enum DeCompressBehavior
{
    ToMachineName,
    ToCurrentFolder
}
