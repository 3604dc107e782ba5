/*
 * Sets up the plugin loader for ID photos: it unpacks IdPhotoImplement_v1.0.0.zip under
 * Plugins\IdPhoto and creates IdPhotoCompressor from IdPhotoImplement.dll.
 */
using System.IO;
using System.Reflection;

namespace ViewModule.Plugin.Implements;

public class IdPhotoCompress : DocumentCompress
{
    public override string TargetTypeName => "IdPhotoCompressor";
    public override string PluginName => $"IdPhotoImplement_v{Version}";
    public override string LoadName => "IdPhotoImplement.dll";
    public override string WorkSpace { get; set; } = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins", "IdPhoto");
}
