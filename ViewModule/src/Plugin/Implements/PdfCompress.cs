/*
 * Sets up the plugin loader for PDF: it unpacks PdfImplement_v1.0.0.zip under Plugins\Pdf and
 * creates PdfCompressor from PdfImplement.dll.
 */
using System.IO;
using System.Reflection;

namespace ViewModule.Plugin.Implements;

public class PdfCompress : DocumentCompress
{
    public override string TargetTypeName => "PdfCompressor";
    public override string LoadName => "PdfImplement.dll";
    public override string PluginName => $"PdfImplement_v{Version}";

    public override string WorkSpace { get; set; } =
        Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Plugins", "Pdf");
}
