// Stand-in for the maker's file server (the CDN bucket "windows-zip" that serves Config/banner.json,
// Config/version.json, Config/plugin_match.json and Plugins/<PluginName>.zip): serves a content
// folder over HTTP on 127.0.0.1 and builds plugin_match.json from the SHA-256 of the plugin zips
// it serves.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

namespace CdnServer;

public static class Program
{
    /// <summary>
    /// CdnServer &lt;port&gt; &lt;content folder&gt;. GET /{bucket}/{key} answers the file
    /// {content folder}/{bucket}/{key}.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out var port))
        {
            Console.Error.WriteLine("usage: CdnServer <port> <content folder>");
            return 2;
        }

        await ServeAsync(port, args[1], CancellationToken.None);
        return 0;
    }

    public static async Task ServeAsync(int port, string contentFolder, CancellationToken token)
    {
        var root = Path.GetFullPath(contentFolder);
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"Listening on http://127.0.0.1:{port}/ serving {root}");
        using var registration = token.Register(listener.Stop);
        while (!token.IsCancellationRequested)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                break;
            }

            _ = Task.Run(() => Answer(context, root));
        }
    }

    private static void Answer(HttpListenerContext context, string root)
    {
        var response = context.Response;
        try
        {
            var key = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath).TrimStart('/');
            var path = Path.GetFullPath(Path.Combine(root, key));
            byte[]? body = null;
            // Nothing outside the content folder is served.
            if (path.StartsWith(root + Path.DirectorySeparatorChar))
            {
                if (Path.GetFileName(path) == "plugin_match.json")
                    body = PluginMatch(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(path))!, "Plugins"));
                else if (File.Exists(path))
                    body = File.ReadAllBytes(path);
            }

            response.StatusCode = body is null ? 404 : 200;
            Console.WriteLine($"{context.Request.HttpMethod} /{key} {response.StatusCode}");
            if (body is null) return;
            response.ContentType = Path.GetExtension(path) switch
            {
                ".json" => "application/json; charset=utf-8",
                ".zip" => "application/zip",
                _ => "application/octet-stream"
            };
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            response.StatusCode = 500;
        }
        finally
        {
            response.Close();
        }
    }

    /// <summary>
    /// The shape PluginConfig reads: one list per document type ("pdf", "ppt", "word", "video",
    /// "idPhoto"), named after the zip's part before "Implement_v", each entry with plugin_name
    /// (the zip name without ".zip") and plugin_hash (lower-case hex SHA-256 of the zip, as the
    /// program's FileUtil.ComputedHash gives it).
    /// </summary>
    private static byte[] PluginMatch(string pluginFolder)
    {
        var config = new SortedDictionary<string, List<Dictionary<string, string>>>();
        if (Directory.Exists(pluginFolder))
            foreach (var zip in Directory.EnumerateFiles(pluginFolder, "*.zip").Order())
            {
                var name = Path.GetFileNameWithoutExtension(zip);
                var index = name.IndexOf("Implement_v", StringComparison.Ordinal);
                if (index <= 0) continue;
                var type = char.ToLowerInvariant(name[0]) + name[1..index];
                using var stream = File.OpenRead(zip);
                var hash = Convert.ToHexStringLower(SHA256.HashData(stream));
                if (!config.TryGetValue(type, out var list))
                    config[type] = list = [];
                list.Add(new Dictionary<string, string> { ["plugin_name"] = name, ["plugin_hash"] = hash });
            }

        return JsonSerializer.SerializeToUtf8Bytes(config, new JsonSerializerOptions { WriteIndented = true });
    }
}
