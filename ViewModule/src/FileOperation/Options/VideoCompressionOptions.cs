/*
 * Adds video settings that default to original format, resolution and bitrate, standard mode and
 * balanced priority.
 */
using PluginCommon.Enums;
using ViewModule.Extensions;

namespace ViewModule.FileOperation.Options;

public class VideoCompressionOptions : BaseOptions
{
    public string Input { get; set; }

    public VideoCompressMode CompressMode { get; set; } = VideoCompressMode.Standard;
    public VideoFormat Format { get; set; } = VideoFormat.Original;
    public ResolutionMode Resolution { get; set; } = ResolutionMode.Original;
    public int? Width { get; set; }
    public int? Height { get; set; }
    /// <summary>
    /// Always the BitrateMode member's underlying integer, so it is never null.
    /// </summary>
    public int? BitrateKbps => (int)BitrateMode;
    public BitrateMode BitrateMode { get; set; } = BitrateMode.Original;
    public VideoPriority VideoPriority { get; set; } = VideoPriority.Balanced;
}
