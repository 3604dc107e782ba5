using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PluginCommon.Options;
using ViewModule.Structures;
using ViewModule.Utils;

namespace ViewModule.Plugin.Implements;

public abstract partial class DocumentCompress
{
    /// <summary>
    /// 下载插件: fetches Plugins/{PluginName}.zip from the bucket into WorkSpace, reporting the
    /// percent downloaded, checks it with IsZipValid and extracts it to WorkSpace/Extract. The
    /// option's token stops the download. Returns true when the plugin library is ready.
    /// </summary>
    public virtual async ValueTask<bool> LoadedResourceAsync<T>(T option) where T : BasePluginOption
    {
        var token = option.TokenSource?.Token ?? CancellationToken.None;
        var zipPath = Path.Combine(WorkSpace, $"{PluginName}.zip");
        try
        {
            if (!Directory.Exists(WorkSpace))
                Directory.CreateDirectory(WorkSpace);

            option.Progress?.Invoke(0, "插件下载中...");
            using (var response = await HttpClient.GetAsync($"{BucketName}/Plugins/{PluginName}.zip",
                       HttpCompletionOption.ResponseHeadersRead, token))
            {
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength;
                await using var source = await response.Content.ReadAsStreamAsync(token);
                await using var target = File.Create(zipPath);
                var buffer = new byte[81920];
                long read = 0;
                int count;
                while ((count = await source.ReadAsync(buffer, token)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, count), token);
                    read += count;
                    if (length > 0)
                        option.Progress?.Invoke((int)(read * 100 / length), "插件下载中...");
                }
            }

            // A bad zip or hash is deleted with the workspace by IsZipValid.
            if (!IsZipValid(zipPath))
                return false;

            // Extracted afresh, so no file of an earlier plugin is left beside the new one.
            var extractPath = Path.Combine(WorkSpace, "Extract");
            if (Directory.Exists(extractPath))
                Directory.Delete(extractPath, true);
            Directory.CreateDirectory(extractPath);

            var file = new ArchiveFile { FilePath = zipPath };
            var result = await SevenZip.TryLoadArchiveItems(file);

            if (result) result = await SevenZip.TryGetArchivePassword(file);

            if (result) await SevenZip.TryDecompress(file, extractPath);

            return result && File.Exists(LoadedLibrary);
        }
        catch (Exception e)
        {
            // A failed or cancelled download leaves no partial zip behind.
            if (File.Exists(zipPath))
                File.Delete(zipPath);
            if (!token.IsCancellationRequested)
                option.Error?.Invoke($"插件下载失败: {e.Message}");
            return false;
        }
    }
}
