using Common.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Prism.Ioc;
using RpcCommon;
using RpcCommon.Interfaces;
using TorlaVex;
using TorlaVex.Experiment;
using ViewModule;
using ViewModule.Extensions;
using ViewModule.FileOperation.Options;
using ViewModule.Plugin;
using ViewModule.Plugin.Implements;
using ViewModule.Utils;
using ViewModule.ViewModels;
using ViewModule.Views;

namespace WinUnzip;

/// <summary>
/// The program's wiring. Only RegisterViews names WPF types, so the rest runs without WPF.
/// </summary>
public static class Bootstrapper
{
    /// <summary>
    /// Setting file beside the program: { "FileServer": "http://127.0.0.1:8080/" }, the base address
    /// of the file server that serves windows-zip/Config/*.json and the plugins.
    /// </summary>
    private const string SettingsFile = "appsettings.json";

    private const string DefaultFileServer = "http://127.0.0.1:8080/";

    /// <summary>
    /// Keeps the arguments; a first argument that is JSON (what ZipAnomalyDetection passes) is the command data.
    /// </summary>
    public static void ReadCommandLine(string[] args)
    {
        ApplicationInfo.Instance.Args = args;
        if (args.Length > 0 && args[0].TrimStart().StartsWith('{'))
            ApplicationInfo.Instance.CommandData = JsonConvert.DeserializeObject<ContextMenuCommandData>(args[0]);
    }

    /// <summary>
    /// Creates the container, makes it ContainerLocator's and registers the services and view models.
    /// The settings go first: the compressors and plugins resolve them while they are built.
    /// </summary>
    public static ContainerExtension CreateContainer()
    {
        var container = new ContainerExtension();
        ContainerLocator.SetContainerExtension(container);
        container.RegisterInstance(SettingUtil.InitSetting());
        container.AddCompressor<CompressionOptions>();
        container.AddCompressor<ImageCompressionOptions>();
        container.AddDecompressor<DeCompressionOptions>();
        // Each plugin caches one loaded library (entries of size 1).
        container.RegisterInstance<IMemoryCache>(new MemoryCache(new MemoryCacheOptions { SizeLimit = 16 }));
        container.RegisterInstance(new ServiceCollection()
            .AddHttpClient(string.Empty, client => client.BaseAddress = new Uri(ReadFileServer())).Services
            .BuildServiceProvider().GetRequiredService<IHttpClientFactory>());
        container.RegisterSingleton<IPlugin, PdfCompress>("Pdf");
        container.RegisterSingleton<IPlugin, PptCompress>("Ppt");
        container.RegisterSingleton<IPlugin, WordCompress>("Word");
        container.RegisterSingleton<IPlugin, VideoCompress>("Video");
        container.RegisterSingleton<IPlugin, IdPhotoCompress>("IdPhoto");
        container.RegisterSingleton<IRpcService, NamedPipeRpcService>();
        container.RegisterSingleton<ZipViewModel>();
        container.RegisterSingleton<ColorfulHomePageViewModel>();
        return container;
    }

    /// <summary>
    /// The views shown by navigation, and the windows that are shown anew on each click.
    /// </summary>
    public static void RegisterViews(IContainerRegistry registry)
    {
        registry.RegisterForNavigation<ZipView, ZipViewModel>("ZipView");
        registry.RegisterForNavigation<ColorfulHomePageView, ColorfulHomePageViewModel>("ColorfulHomePageView");
        registry.RegisterForNavigation<SettingsView, SettingsViewModel>("SettingsView");
        registry.RegisterForNavigation<AppSettingView, AppSettingViewModel>("AppSettingView");
        registry.RegisterForNavigation<FeedbackView, FeedbackViewModel>("FeedbackView");
        registry.RegisterForNavigation<VersionUpdateView, VersionUpdateViewModel>("VersionUpdateView");
        registry.Register<FileManagerView>();
        registry.Register<SoftCompressView>();
    }

    /// <summary>
    /// Starts the SDK, then the experiments, and the version check; HomePageViewModel and
    /// VersionUpdateViewModel await these tasks.
    /// </summary>
    public static void StartTasks()
    {
        var info = ApplicationInfo.Instance;
        info.TorlaVexInitTask = TorlaVexSection.Instance.InitTorlaVexAsync();
        info.ExperimentTask = InitializeExperimentsAsync(info.TorlaVexInitTask);
        info.VersionCompairTask = CompareVersionAsync();
    }

    private static async Task InitializeExperimentsAsync(Task sdkInit)
    {
        await sdkInit;
        Experiment.Instance.InitializeExperiments();
    }

    /// <summary>
    /// Offers the newest listed version above the running one, if any.
    /// </summary>
    private static async Task CompareVersionAsync()
    {
        var current = Version.Parse(TorlaVex.AppInfo.Instance.Version);
        var newest = (await VersionUtil.VersionCompairAsync())?
            .Where(p => Version.TryParse(p.Version, out var version) && version > current)
            .MaxBy(p => Version.Parse(p.Version));
        if (newest == null) return;
        ApplicationInfo.Instance.VersionCompair = newest;
        ApplicationInfo.Instance.ShowBadge = true;
    }

    private static string ReadFileServer()
    {
        var path = Path.Combine(AppContext.BaseDirectory, SettingsFile);
        var setting = File.Exists(path)
            ? JsonConvert.DeserializeAnonymousType(File.ReadAllText(path), new { FileServer = "" }).FileServer
            : null;
        return string.IsNullOrEmpty(setting) ? DefaultFileServer : setting;
    }
}
