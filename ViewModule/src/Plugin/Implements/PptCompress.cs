/*
 * Sets up the plugin loader for presentations: it unpacks PptImplement_v1.0.0.zip under
 * Plugins\Ppt and creates PptCompressor from PptImplement.dll.
 */
using System.IO;
using System.Reflection;

namespace ViewModule.Plugin.Implements;

public class PptCompress : DocumentCompress
{
    public override string TargetTypeName => "PptCompressor";
    public override string LoadName => "PptImplement.dll";
    public override string PluginName => $"PptImplement_v{Version}";

    public override string WorkSpace { get; set; } =
        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins", "Ppt");
}
