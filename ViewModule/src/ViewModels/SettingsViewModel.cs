using CommunityToolkit.Mvvm.Input;
using Prism.Mvvm;
using Prism.Regions;
using ViewModule.Const;

namespace ViewModule.ViewModels;

/// <summary>
/// The settings page navigated into MainRegion: it shows one settings screen at a time in its
/// SettingBasic region and leads back to the home screen in use.
/// </summary>
public partial class SettingsViewModel : BindableBase
{
    private readonly IRegionManager _regionManager;

    public SettingsViewModel(IRegionManager regionManager)
    {
        _regionManager = regionManager;
    }

    /// <summary>
    /// Opens on the application settings.
    /// </summary>
    [RelayCommand]
    private void Loaded()
    {
        Navigate("AppSettingView");
    }

    /// <summary>
    /// Shows the screen registered for navigation under <paramref name="viewName"/>
    /// (AppSettingView, FeedbackView, VersionUpdateView) in the SettingBasic region.
    /// </summary>
    [RelayCommand]
    private void Navigate(string viewName)
    {
        _regionManager.RequestNavigate(RegionConst.SettingBasic, viewName);
    }

    [RelayCommand]
    private void Back()
    {
        _regionManager.RequestNavigate(RegionConst.MainRegion, ApplicationInfo.Instance.MainViewName);
    }
}
