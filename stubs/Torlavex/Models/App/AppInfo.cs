// Stand-in for the maker's SDK app config models (Torlavex.Models.App): what the app tells the SDK about
// itself.
namespace Torlavex.Models.App;

public class AppInfo
{
    public string AppIcon { get; set; }

    public string AppName { get; set; }

    public string Version { get; set; }

    public string Package { get; set; }

    public PublishPlatform Platform { get; set; }

    public string TorlavexApiKey { get; set; }

    /// <summary>The first start's time on this machine (Unix ms); filled in by AppManager.</summary>
    public long FirstInstall { get; set; }
}

public class AppConfig
{
    public AppInfo AppInfo { get; set; }

    /// <summary>Where the maker's SDK downloads the roles; the stand-in reads them from a local file instead.</summary>
    public ABTestConfig ABTestConfig { get; set; }

    public string SemInstallerNameFile { get; set; }

    public string SemApiConfigUrl { get; set; }
}

public class ABTestConfig
{
    public string DownloadUrl { get; set; }
}
