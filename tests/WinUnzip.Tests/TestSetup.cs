using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prism.Ioc;
using Torlavex.AppBase.Data;
using WinUnzip;

/// <summary>
/// Runs once when the test assembly loads: the program's stores go to a temp folder, the machine's
/// 7-Zip is linked as the program's SevenZip/x64/7z.exe, the plugin workspaces (Plugins/ beside the
/// program) start empty, the file-server stand-in serves a copy of its content on a free loopback
/// port that the program's setting file names, and the container is the one the program builds.
/// </summary>
public static class TestSetup
{
    public static ContainerExtension Container { get; private set; }

    private static string Root { get; set; }

    /// <summary>The content folder the stand-in server serves (bucket folders inside).</summary>
    public static string Served { get; private set; }

    /// <summary>What the build of the stand-in server and the plugins put in place.</summary>
    public static string CdnContent { get; } = typeof(TestSetup).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .Single(a => a.Key == "CdnContent").Value;

    public static string FileServer { get; private set; }

    [ModuleInitializer]
    internal static void Init()
    {
        Root = Directory.CreateTempSubdirectory("WinUnzip.Tests").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        DataManager.StoreFolder = Path.Combine(Root, "Store");

        var baseDir = AppContext.BaseDirectory;
        var sevenZip = Path.Combine(baseDir, "SevenZip", "x64", "7z.exe");
        Directory.CreateDirectory(Path.GetDirectoryName(sevenZip)!);
        if (!File.Exists(sevenZip))
            File.CreateSymbolicLink(sevenZip, "/usr/bin/7zz");
        if (Directory.Exists(Path.Combine(baseDir, "Plugins")))
            Directory.Delete(Path.Combine(baseDir, "Plugins"), true);

        Served = NewDir("cdn");
        foreach (var file in Directory.GetFiles(CdnContent, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(Served, Path.GetRelativePath(CdnContent, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _ = CdnServer.Program.ServeAsync(port, Served, CancellationToken.None);
        FileServer = $"http://127.0.0.1:{port}/";
        File.WriteAllText(Path.Combine(baseDir, "appsettings.json"), $"{{ \"FileServer\": \"{FileServer}\" }}");

        Container = Bootstrapper.CreateContainer();
    }

    public static string NewDir(string name) => Directory.CreateDirectory(Path.Combine(Root, $"{name}-{Guid.NewGuid():N}")).FullName;
}
