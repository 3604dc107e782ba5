/*
 * Compresses each source video in turn by running a bundled ffmpeg.exe with x264 video and AAC
 * audio settings chosen by the compress mode. Compress builds the output path and parses the
 * target resolution into Option.Width and Option.Height. CompressItemAsync then reads those values
 * and Option.Output to build the command line, so Option is shared state that must be set before
 * each call. Progress is parsed from ffmpeg's stderr lines against the duration probed beforehand.
 * Each item's outcome goes to ItemCompleted, and OperationCompleted fires once at the end.
 */
using PluginCommon.Enums;
using PluginCommon.Extensions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ViewModule.FileOperation.Options;
using ViewModule.ViewModels;

namespace ViewModule.FileOperation.Implementations
{
    /// <summary>
    /// 视频压缩
    /// </summary>
    public  class VideoCompressor : CompressorBase<VideoCompressionOptions>
    {
        public override async Task Compress()
        {
            await base.Compress();
            var names = Option?.SourceNames ?? Array.Empty<string>();
            // The output directory is read once here because Option.Output is overwritten with
            // each item's file path below.
            var outputDirectory = Option?.Output;
            foreach (var name in names)
            {
                try
                {
                    // The duration from this probe is what the progress handler divides by.
                    var info = await PluginCommon.Extensions.DirectoryExtension.GetVideInfoByFfmpeg(name);
                    // Ticks keep outputs from the same base name apart. default_format keeps the
                    // source extension, and every other format writes .mp4.
                    string output = Option.Format == VideoFormat.default_format ?
                        Path.Combine(outputDirectory, $"{Path.GetFileNameWithoutExtension(name)}_{DateTime.Now.Ticks}{Path.GetExtension(name)}") :
                        Path.Combine(outputDirectory, $"{Path.GetFileNameWithoutExtension(name)}_{DateTime.Now.Ticks}.mp4");
                    // CompressItemAsync reads the output path from Option, so it is stored there
                    // before the call.
                    Option.Output = output;
                    // The resolution enum's Description holds the size as text, so "1280x720"
                    // splits into width 1280 and height 720. Text that does not give two integers
                    // throws and fails only this item.
                    var resolution =
                  Option.Resolution.GetCustomAttribute<string, DescriptionAttribute>(p => p.Description);
                    if (string.IsNullOrEmpty(resolution) || !resolution.Contains("x"))
                        Option?.Error?.Invoke("分辨率参数无效");

                    var splits = resolution.Split(new string[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                    if (splits.Length != 2 || !int.TryParse(splits[0], out int width) || !int.TryParse(splits[1], out int height))
                        throw new ArgumentException("分辨率参数无效");

                    Option.Width = width;
                    Option.Height = height;

                    await CompressItemAsync(name, info);
                    Option?.ItemCompleted?.Invoke(true,name,$"{name}压缩完成");
                }
                catch (Exception ex)
                {
                    // Any exception for an item, including a nonzero ffmpeg exit, is reported here
                    // with its message, and the loop moves on to the next file.
                    Option?.ItemCompleted?.Invoke(false , name , ex.Message);
                }

            }
            // Sent once after all items, whatever their outcomes.
            Option?.OperationCompleted?.Invoke(true);
        }

        /// <summary>
        /// 压缩视频文件
        /// </summary>
        private async Task CompressItemAsync(string input, PluginCommon.Models.VideoInfo videoInfo)
        {
            // 检查文件是否存在
            if (!File.Exists(input))
                throw new FileNotFoundException($"文件{input}不存在");

            string param=string.Empty;
            // A dimension of 0 skips scaling. A null dimension becomes -1, which ffmpeg reads as
            // keeping the aspect ratio, so Width 1280 and Height null gives scale=1280:-1.
            if ((Option.Width != null || Option.Height != null) && Option.Width * Option.Height != 0)
                param = $"-vf \"scale={Option.Width ?? -1}:{Option.Height ?? -1}\"";
            
            // Medium and Low use constant quality, where a lower CRF keeps more detail (18 over
            // 28). Advanced targets a bitrate with a cap of 1.5 times and a buffer of 2 times, so
            // 2000 gives maxrate 3000k and bufsize 4000k. +faststart puts the index at the start
            // of the file for earlier playback.
            if (Option.CompressMode == VideoCompressMode.Advanced && Option.BitrateKbps == null)
                throw new ArgumentException("高级模式需要指定码率");
            // 应用压缩预设
            string compressParam = Option.CompressMode switch
            {
                VideoCompressMode.Medium => $"{param} -c:v libx264 -crf 28 -preset fast -movflags +faststart",// 中等压缩
                VideoCompressMode.Low => $"{param} -c:v libx264 -crf 18 -preset slower -movflags +faststart",// 低压缩（高清优先）
                VideoCompressMode.Advanced => $"{param} -c:v libx264 -b:v {Option.BitrateKbps}k -maxrate {Option.BitrateKbps * 1.5}k -bufsize {Option.BitrateKbps * 2}k -movflags +faststart",// 高级模式
                _ => throw new ArgumentException("位置压缩格式")
            };
            // 音频设置
            compressParam += " -c:a aac -b:a 128k";

            // 构建FFmpeg命令行参数
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Libs", "ffmpeg.exe"),
                Arguments = $"-i \"{input}\" {compressParam} \"{Option.Output}\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };

            // ffmpeg.exe is looked up under Libs in the app's base directory, and both paths are
            // quoted so spaces in them survive.
            using var process = new Process();
            process.StartInfo = startInfo;
           
            // 捕获错误输出
            process.ErrorDataReceived += (sender, e) =>
            {
                // ffmpeg writes its status lines to stderr, and only lines carrying both frame and
                // time= are used.
                if (string.IsNullOrEmpty(e.Data)) return;
                
                // 从输出中提取 time= 值（示例格式："frame= 4500 fps=59 q=28.0 size=   51200kB time=00:03:05.30 bitrate=2309.3kbits/s speed=2.75x"）
                if (!e.Data.Contains("frame") || !e.Data.Contains("time=")) return;

                // Splitting into at most two parts keeps everything after the first time= in
                // element 1. The characters up to the next space form the timestamp.
                string timePart = e.Data.Split(new[] { "time=" }, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                var sb = new System.Text.StringBuilder();
                foreach (char c in timePart.TakeWhile(c => c != ' '))  // 提取 00:03:05.30
                    sb.Append(c);

                // 解析当前处理时间并换算为秒数; without a known duration no percent is reported.
                if (TimeSpan.TryParse(sb.ToString(), out TimeSpan currentTime) && videoInfo?.Duration != null)
                {
                    // The percent is truncated, so 185.3 s of a 370.6 s video gives 50.
                    double currentSeconds = currentTime.TotalSeconds;
                    Option?.Progress?.Invoke((int)((currentSeconds / videoInfo?.Duration?.TotalSeconds)*100), input);
                }
            };

            process.Start();
            // This must follow Start, and from here each stderr line raises ErrorDataReceived.
            process.BeginErrorReadLine(); // 开始异步读取错误输出

            await process.WaitForExitAsync();
            // A failed ffmpeg run fails the item instead of reporting it compressed.
            if (process.ExitCode != 0)
                throw new Exception($"视频压缩失败，ExitCode={process.ExitCode}");

        }
    }
}
