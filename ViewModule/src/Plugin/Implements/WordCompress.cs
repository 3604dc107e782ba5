/*
 * Sets up the plugin loader for Word: it unpacks WordImplement_v1.0.0.zip under Plugins\Word and
 * creates WordCompressor from WordImplement.dll.
 */
using System.IO;
using System.Reflection;

namespace ViewModule.Plugin.Implements;

public class WordCompress : DocumentCompress
{
    public override string LoadName => "WordImplement.dll";

    public override string TargetTypeName => "WordCompressor";
    public override string PluginName => $"WordImplement_v{Version}";
    public override string WorkSpace { get; set; } = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins", "Word");
}
