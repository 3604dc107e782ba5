// Stand-in for the maker's downloadable PDF plugin (PdfImplement.dll, type PdfCompressor):
// compresses each PDF with Ghostscript's pdfwrite at the /ebook settings.
using PluginCommon.Interfaces;
using PluginCommon.Options;
using PluginStandIn;

namespace PdfImplement;

public class PdfCompressor : IBasePluginCompress
{
    public Task CompressAsync(BasePluginOption option) => PluginRunner.RunAsync(option, CompressItemAsync);

    private static Task<string> CompressItemAsync(string source, string folder, Action<int> progress,
        CancellationToken token) =>
        PluginRunner.WriteAsync(PluginRunner.Target(folder, source, ".pdf"), target =>
        {
            var pages = 0;
            return ToolProcess.RunAsync(ToolProcess.Find("gswin64c.exe", "gs"),
            [
                "-dNOPAUSE", "-dBATCH", "-dSAFER", "-sDEVICE=pdfwrite", "-dCompatibilityLevel=1.4",
                "-dPDFSETTINGS=/ebook", "-dEmbedAllFonts=true", "-dSubsetFonts=true", "-dAutoRotatePages=/None",
                "-dColorImageDownsampleType=/Bicubic", "-dColorImageResolution=150",
                "-dGrayImageDownsampleType=/Bicubic", "-dGrayImageResolution=150",
                "-dMonoImageDownsampleType=/Bicubic", "-dMonoImageResolution=150",
                $"-sOutputFile={target.Replace('\\', '/')}", source.Replace('\\', '/')
            ], line =>
            {
                // Ghostscript prints "Processing pages 1 through N." and then "Page n" per page.
                if (line.StartsWith("Processing pages ") && int.TryParse(line.TrimEnd('.').Split(' ')[^1], out var last))
                    pages = last;
                else if (line.StartsWith("Page ") && pages > 0 && int.TryParse(line[5..], out var page))
                    progress(page * 100 / pages);
            }, token);
        });
}
