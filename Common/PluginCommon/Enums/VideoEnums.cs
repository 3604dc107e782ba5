using System.ComponentModel;

namespace PluginCommon.Enums;

/// <summary>
/// Target frame size. The Description is "WIDTHxHEIGHT"; 无 (none chosen) is sent as 标清.
/// </summary>
public enum ResolutionMode
{
    [Description("无")] 无,
    [Description("640x360")] 流畅,
    [Description("854x480")] 标清,
    [Description("1280x720")] 高清,
    [Description("1920x1080")] 超清
}

/// <summary>
/// Target video bitrate; the value is the rate in kbps, 0 keeps the source's.
/// </summary>
public enum BitrateMode
{
    [Description("原始码率")] Original = 0,
    [Description("500kbps")] Kbps500 = 500,
    [Description("1000kbps")] Kbps1000 = 1000,
    [Description("2000kbps")] Kbps2000 = 2000,
    [Description("4000kbps")] Kbps4000 = 4000
}

/// <summary>Container of the result: the source's own, or MP4.</summary>
public enum VideoFormat
{
    Original,
    MP4
}

public enum VideoPriority
{
    无,
    Balanced
}
