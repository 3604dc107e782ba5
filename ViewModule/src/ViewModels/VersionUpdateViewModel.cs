/*
 * Backs the version-update dialog. On load it waits for any version comparison still running in
 * ApplicationInfo.Instance, then exposes that result for binding. Redirect opens the result's Url
 * in the default browser. Both Redirect and Close end by invoking CloseAction, if the host has set
 * one.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Models;

namespace ViewModule.ViewModels;

public partial class VersionUpdateViewModel : BindableBase, IDialogResultable<bool>
{
    public bool Result { get; set; }
    
    public Action? CloseAction { get; set; }

    private VersionCompair _versionCompair;
    /// <summary>
    /// 版本比较
    /// </summary>
    public VersionCompair VersionCompair
    {
        get => _versionCompair;
        set => SetProperty(ref _versionCompair, value);
    }

    [RelayCommand]
    private async Task LoadedAsync()
    {
        // The null check lets loading go ahead when no comparison task was ever started. In that
        // case the cached VersionCompair is read as it stands.
        if (ApplicationInfo.Instance.VersionCompairTask != null)
            await ApplicationInfo.Instance.VersionCompairTask;

        VersionCompair = ApplicationInfo.Instance.VersionCompair;
    }

    [RelayCommand]
    private void Close() => CloseAction?.Invoke();

    [RelayCommand]
    private void Redirect()
    {
        if (!string.IsNullOrEmpty(VersionCompair?.Url))
        {
            // 在新浏览器窗口打开下载链接 
            Process.Start(new ProcessStartInfo(VersionCompair?.Url)
            {
                UseShellExecute = true
            });
        }
        // The dialog closes even when there is no Url to open.
        CloseAction?.Invoke();
    }
}
