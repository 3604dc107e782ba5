/*
 * Checks that the container built by Bootstrapper.CreateContainer, set up once by TestSetup, gives
 * each service, plugin and view model its expected type and lifetime. One test resolves them in
 * turn. It compares by reference the things that must be singletons, checks that the HTTP client
 * points at the loopback server named in appsettings.json, and checks each named plugin
 * registration.
 */
using Common.Models;
using Microsoft.Extensions.Caching.Memory;
using Prism.Ioc;
using Prism.Regions;
using RpcCommon;
using RpcCommon.Interfaces;
using ViewModule.FileOperation.Implementations;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;
using ViewModule.Plugin;
using ViewModule.Plugin.Implements;
using ViewModule.ViewModels;
using static TestSetup;

public class BootstrapperTests
{
    [Fact]
    public void TheProgramsContainer_ResolvesEverything004Resolves()
    {
        var settings = Container.Resolve<AppSettingInfo>();
        // Resolving through ContainerLocator must give the same settings instance, so code that
        // resolves through the locator sees this same container.
        Assert.Same(settings, ContainerLocator.Container.Resolve<AppSettingInfo>());
        Assert.IsType<Compressor>(Container.Resolve<ICompressor<CompressionOptions>>());
        Assert.IsType<ImageCompressor>(Container.Resolve<ICompressor<ImageCompressionOptions>>());
        Assert.IsType<Decompressor>(Container.Resolve<IDecompressor<DeCompressionOptions>>());
        Assert.IsType<MemoryCache>(Container.Resolve<IMemoryCache>());
        Assert.Equal(new Uri(FileServer), Container.Resolve<IHttpClientFactory>().CreateClient().BaseAddress);
        Assert.IsType<NamedPipeRpcService>(Container.Resolve<IRpcService>());
        Assert.NotNull(Container.Resolve<IRegionManager>());

        // The names under which IPlugin is registered, each mapped to the type that name must
        // resolve to.
        var plugins = new Dictionary<string, Type>
        {
            ["Pdf"] = typeof(PdfCompress), ["Ppt"] = typeof(PptCompress), ["Word"] = typeof(WordCompress),
            ["Video"] = typeof(VideoCompress), ["IdPhoto"] = typeof(IdPhotoCompress)
        };
        foreach (var (name, type) in plugins)
        {
            Assert.IsType(type, Container.Resolve<IPlugin>(name));
            // Two resolutions by one name must give one instance, so each named plugin is a
            // singleton.
            Assert.Same(Container.Resolve<IPlugin>(name), Container.Resolve<IPlugin>(name));
        }

        var zip = Container.Resolve<ZipViewModel>();
        Assert.Same(zip, Container.Resolve<ZipViewModel>());
        Assert.Same(Container.Resolve<ColorfulHomePageViewModel>(), Container.Resolve<ColorfulHomePageViewModel>());
        // A singleton of one view model type must not also answer for the other type.
        Assert.NotSame(zip, Container.Resolve<ColorfulHomePageViewModel>());

        // View models shown by navigation or created by their views, whose fields resolve from the
        // container. (AppSettingViewModel's constructor needs WPF.)
        Assert.NotNull(Container.Resolve<SettingsViewModel>());
        Assert.NotNull(Container.Resolve<FeedbackViewModel>());
        Assert.NotNull(Container.Resolve<VersionUpdateViewModel>());
        Assert.NotNull(Container.Resolve<HomePageViewModel>());
        Assert.NotNull(Container.Resolve<DecompressViewModel>());
        Assert.NotNull(Container.Resolve<ImageCompressViewModel>());
        Assert.NotNull(Container.Resolve<VideoCompressViewModel>());
        Assert.NotNull(Container.Resolve<IdPhotoCompressViewModel>());
    }
}
