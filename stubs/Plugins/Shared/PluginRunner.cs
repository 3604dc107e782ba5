// Stand-in part shared by the maker's downloadable plugin assemblies (PdfImplement, PptImplement,
// WordImplement, VideoImplement, IdPhotoImplement): runs one job over the option's files and
// reports to the option the way the program's callers read it.
using PluginCommon.Extensions;
using PluginCommon.Options;

namespace PluginStandIn;

internal static class PluginRunner
{
    /// <summary>
    /// Each file goes through compressItem(source, output folder, percent of this file, token),
    /// which returns the written file. The output folder is option.Output, or the source's own
    /// folder when none is given. A success is added to SuccessFiles and reported as
    /// ItemCompleted(true, source, target); a failure as ItemCompleted(false, source, message)
    /// and Error. OperationCompleted is true when every file succeeded and nothing was cancelled.
    /// </summary>
    internal static async Task RunAsync(BasePluginOption option,
        Func<string, string, Action<int>, CancellationToken, Task<string>> compressItem)
    {
        var sources = option.SourcePaths ?? [];
        var token = option.TokenSource?.Token ?? CancellationToken.None;
        var failed = 0;
        for (var i = 0; i < sources.Length && !token.IsCancellationRequested; i++)
        {
            var source = sources[i];
            var index = i;
            (option as SimulationPluginOption)?.OperatingItem?.Invoke(Path.GetFileName(source));
            option.Progress?.Invoke(index * 100 / sources.Length, Path.GetFileName(source));
            try
            {
                var folder = string.IsNullOrEmpty(option.Output) ? Path.GetDirectoryName(source)! : option.Output;
                Directory.CreateDirectory(folder);
                var target = await compressItem(source, folder,
                    percent => option.Progress?.Invoke((index * 100 + Math.Clamp(percent, 0, 100)) / sources.Length, null),
                    token);
                option.SuccessFiles?.Add(target);
                option.ItemCompleted?.Invoke(true, source, target);
            }
            catch (Exception e)
            {
                failed++;
                option.ItemCompleted?.Invoke(false, source, e.Message);
                if (e is OperationCanceledException) break;
                option.Error?.Invoke($"{Path.GetFileName(source)}: {e.Message}");
                option.Exception?.Invoke(e);
            }
        }

        var completed = failed == 0 && !token.IsCancellationRequested;
        if (completed) option.Progress?.Invoke(100, null);
        option.OperationCompleted?.Invoke(completed);
    }

    /// <summary>
    /// {folder}/{source name}{extension}, made unique so nothing is overwritten.
    /// </summary>
    internal static string Target(string folder, string source, string extension) =>
        Path.Combine(folder, Path.GetFileNameWithoutExtension(source)).GenerateUniqueFileName(extension);

    /// <summary>
    /// Runs write(target); a failed or cancelled write leaves no partial file behind.
    /// </summary>
    internal static async Task<string> WriteAsync(string target, Func<string, Task> write)
    {
        try
        {
            await write(target);
            return target;
        }
        catch
        {
            if (File.Exists(target)) File.Delete(target);
            throw;
        }
    }
}
