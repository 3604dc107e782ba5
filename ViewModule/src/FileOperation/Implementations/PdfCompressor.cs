/*
 * Shrinks one PDF by running Ghostscript's pdfwrite device in process through Ghostscript.NET,
 * loaded from Option.GhostScriptDllPath. The arguments fix an ebook preset, PDF 1.4 output,
 * embedded font subsets and bicubic downsampling of color, gray and mono images to 150 dpi. The
 * result is written to Option.Output. When Option.UseProgress is set, page events are turned into
 * progress fractions.
 */
using Ghostscript.NET;
using Ghostscript.NET.Processor;
using Ghostscript.NET.Viewer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ViewModule.FileOperation.Options;

namespace ViewModule.FileOperation.Implementations
{
    public  class PdfCompressor : CompressorBase<PdfCompressionOptions>
    {
        public override async Task Compress()
        {
            await base.Compress();

            // The check comes first, so a missing file fails before the Ghostscript library is
            // loaded.
            if (!File.Exists(Option.Input))
                throw new FileNotFoundException("Input PDF not found", Option.Input);

           GhostscriptVersionInfo version = new GhostscriptVersionInfo(Option.GhostScriptDllPath);
            // Backslashes in both the output and input paths become forward slashes before they
            // are passed to Ghostscript.
            var args = new List<string>
            {
                "-dNOPAUSE", // 禁止处理完所有页面后暂停
                "-dBATCH", // 处理完成所有输入文件后退出
                "-dSAFER", // 设置安全模式，避免执行潜在的危险命令
                 "-sDEVICE=pdfwrite", // 输出设备设置为 pdfwrite，用于生成 PDF 文件
                 "-dCompatibilityLevel=1.4", // 兼容 PDF 1.4 格式
                "-dPDFSETTINGS=/ebook", // 使用 ebook 设置以获得较好的压缩效果
                 "-dEmbedAllFonts=true", // 嵌入所有字体
                 "-dSubsetFonts=true", // 只嵌入使用到的字体子集
                "-dAutoRotatePages=/None", // 不进行自动页面旋转
                 "-dColorImageDownsampleType=/Bicubic", // 使用双三次方法对彩色图像进行下采样
                "-dColorImageResolution=150", // 下采样彩色图像的分辨率
               "-dGrayImageDownsampleType=/Bicubic", // 使用双三次方法对灰度图像进行下采样
                "-dGrayImageResolution=150", // 下采样灰度图像的分辨率
               "-dMonoImageDownsampleType=/Bicubic", // 使用双三次方法对单色图像进行下采样
               "-dMonoImageResolution=150", // 下采样单色图像的分辨率
                $"-sOutputFile={Option.Output?.Replace("\\","/")}",
                Option.Input?.Replace("\\","/")
            };

            using ( GhostscriptProcessor processor = new GhostscriptProcessor(version))
            {
                if (Option.UseProgress)
                    processor.Processing += (sender, e) =>
                    {
                        // The value is a fraction of pages, not a percent, rounded to one decimal:
                        // page 3 of 7 gives 0.428…, which reports 0.4.
                        decimal percent = Math.Round((decimal)e.CurrentPage / e.TotalPages, 1);
                        Option.Progress?.Invoke((float)percent);
                    };
               // StartProcessing blocks, so it runs on a pool thread. The processor is disposed
               // only after that task completes.
               await Task.Run(()=>
                {
                    processor.StartProcessing(args.ToArray(), null);
                });

            }

        }
    }
}
