/*
 * Handles the first uninstall prompt, where every command sends an "nsis_uninstall" analytics
 * event. Most commands pass that event to ProcessUtil.ShutdownAfterAnalysisAsync. StillUninstall
 * also launches the uninstaller, and ContinueUse and ExperienceNow launch the main app. ContactUs
 * instead opens a contact dialog and keeps the prompt running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TorlaVex;
using TorlaVex.Utils;
using TorlaVex.Extensions;
using System;
using System.Threading.Tasks;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NsisUninstallPopup.Views;

namespace NsisUninstallPopup.ViewModels;
internal partial class UninstallViewModel
{
    [RelayCommand]
    private void Loaded()
    {
        Analyse.SendButtonEvent("nsis_uninstall", "show");
    }

    [RelayCommand]
    private async Task StillUninstall()
    {
        await ProcessUtil.ShutdownAfterAnalysisAsync(() =>
        {
            Analyse.SendButtonEvent("nsis_uninstall", "still_uninstall");
            ProcessUtil.LaunchUninst();
        }, 2000);
    }

    [RelayCommand]
    private async Task Close()
    {
        await ProcessUtil.ShutdownAfterAnalysisAsync(() =>
        {
            Analyse.SendButtonEvent("nsis_uninstall", "close");
        }, 2000);
    }

    [RelayCommand]
    private async Task ContinueUse()
    {
        await ProcessUtil.ShutdownAfterAnalysisAsync(() =>
        {
            Analyse.SendButtonEvent("nsis_uninstall", "continue_use");
            ProcessUtil.LaunchMainApp();
        }, 2000);
    }

    [RelayCommand]
    private async Task ExperienceNow()
    {
        await ProcessUtil.ShutdownAfterAnalysisAsync(() =>
        {
            Analyse.SendButtonEvent("nsis_uninstall", "experience_now");
            ProcessUtil.LaunchMainApp();
        }, 2000);
    }

    [RelayCommand]
    private async Task ContactUs()
    {
        Analyse.SendButtonEvent("nsis_uninstall", "contact_us");
        // The dialog is shown on the "UninstallView" token and awaited until it returns its bool
        // result.
        await Dialog.Show<ContactUsView>("UninstallView").GetResultAsync<bool>();
    }
}
