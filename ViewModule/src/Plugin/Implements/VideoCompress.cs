/*
 * Sets up the plugin loader for video: it unpacks VideoImplement_v1.0.0.zip under Plugins\Video
 * and creates VideoCompressor from VideoImplement.dll.
 */
using System.IO;
using System.Reflection;

namespace ViewModule.Plugin.Implements;

public class VideoCompress : DocumentCompress
{
    public override string LoadName => "VideoImplement.dll";

    public override string TargetTypeName => "VideoCompressor";
    public override string PluginName => $"VideoImplement_v{Version}";
    public override string WorkSpace { get; set; } = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins", "Video");
}
