/*
 * The video plugin's job settings (target frame size, bitrate, container and priority) added to
 * BasePluginOption's fields.
 */
using PluginCommon.Enums;

namespace PluginCommon.Options;

public class VideoPluginOption : BasePluginOption
{
    public ResolutionMode Resolution { get; set; }

    public BitrateMode BitrateMode { get; set; }

    public VideoFormat Format { get; set; }

    public VideoPriority VideoPriority { get; set; }
}
