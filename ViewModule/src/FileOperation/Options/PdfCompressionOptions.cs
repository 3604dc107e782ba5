/*
 * Adds an input path, a Ghostscript DLL path under the app's base folder in Libs, and a double
 * progress callback hiding the base one.
 */
namespace ViewModule.FileOperation.Options;

public class PdfCompressionOptions : BaseOptions
{
    public string Input { get; set; }
    public string GhostScriptDllPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Libs", "gsdll64.dll");

    public Action<double> Progress { get; set; }

    public bool UseProgress { get; set; } = true;
}
