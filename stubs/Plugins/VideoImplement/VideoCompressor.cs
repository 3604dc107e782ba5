// Stand-in for the maker's downloadable video plugin (VideoImplement.dll, type VideoCompressor):
// re-encodes each video with ffmpeg at the option's resolution, bitrate and format.
using System.ComponentModel;
using PluginCommon.Enums;
using PluginCommon.Extensions;
using PluginCommon.Interfaces;
using PluginCommon.Options;
using PluginStandIn;

namespace VideoImplement;

public class VideoCompressor : IBasePluginCompress
{
    public Task CompressAsync(BasePluginOption option) => PluginRunner.RunAsync(option,
        (source, folder, progress, token) => CompressItemAsync((VideoPluginOption)option, source, folder, progress, token));

    private static Task<string> CompressItemAsync(VideoPluginOption option, string source, string folder,
        Action<int> progress, CancellationToken token)
    {
        // MP4 writes .mp4; Original keeps the source's container.
        var extension = option.Format == VideoFormat.MP4 ? ".mp4" : Path.GetExtension(source);
        return PluginRunner.WriteAsync(PluginRunner.Target(folder, source, extension), target =>
        {
            var arguments = new List<string> { "-y", "-nostdin", "-i", source };
            // The resolution's description is WIDTHxHEIGHT ("1280x720"); any other keeps the size.
            var size = option.Resolution.GetCustomAttribute<string, DescriptionAttribute>(p => p.Description)?.Split('x');
            if (size?.Length == 2 && int.TryParse(size[0], out var width) && int.TryParse(size[1], out var height))
                arguments.AddRange(["-vf", $"scale={width}:{height}"]);
            // The bitrate mode's value is the bitrate in kbps; 0 leaves the bitrate to the quality.
            var kbps = (int)option.BitrateMode;
            arguments.AddRange(kbps > 0
                ? ["-c:v", "libx264", "-b:v", $"{kbps}k", "-maxrate", $"{kbps * 3 / 2}k", "-bufsize", $"{kbps * 2}k"]
                : ["-c:v", "libx264", "-crf", "28"]);
            arguments.AddRange(["-preset", "fast", "-c:a", "aac", "-b:a", "128k", "-progress", "pipe:1", "-nostats", target]);

            TimeSpan? duration = null;
            return ToolProcess.RunAsync(ToolProcess.Find("ffmpeg.exe", "ffmpeg"), arguments, line =>
            {
                // "  Duration: 00:03:05.30, start: ..." on the error stream, then
                // "out_time_ms=185300000" (microseconds) on the progress stream.
                line = line.Trim();
                if (line.StartsWith("Duration: ") && TimeSpan.TryParse(line[10..].Split(',')[0], out var total))
                    duration ??= total;
                else if (line.StartsWith("out_time_ms=") && long.TryParse(line[12..], out var done) && duration?.Ticks > 0)
                    progress((int)(done * 10 * 100 / duration.Value.Ticks));
            }, token);
        });
    }
}
