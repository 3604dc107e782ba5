/*
 * Checks the settings page's navigation through a fake region manager that records each
 * RequestNavigate call. Loading shows AppSettingView, NavigateCommand shows the named view in the
 * same region, and BackCommand returns MainRegion to the home view name that ApplicationInfo
 * holds.
 */
using Prism.Regions;
using ViewModule;
using ViewModule.ViewModels;

public class SettingsPageTests
{
    private sealed class Regions : IRegionManager
    {
        public List<(string Region, string View)> Calls { get; } = [];

        public void RequestNavigate(string regionName, string source) => Calls.Add((regionName, source));
    }

    [Fact]
    public void Page_OpensOnAppSettings_SwitchesScreens_AndGoesBackToTheHomeScreenInUse()
    {
        var regions = new Regions();
        var vm = new SettingsViewModel(regions);
        var home = ApplicationInfo.Instance.MainViewName;

        vm.LoadedCommand.Execute(null);
        vm.NavigateCommand.Execute("FeedbackView");
        vm.BackCommand.Execute(null);

        Assert.Equal([("SettingBasic", "AppSettingView"), ("SettingBasic", "FeedbackView"), ("MainRegion", home)], regions.Calls);
    }
}
