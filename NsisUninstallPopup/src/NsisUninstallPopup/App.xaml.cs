/*
 * Runs the uninstall popup as a single instance. The first launch sets up error handling,
 * rendering and language, then initializes the platform section and sign-in, and shows either a
 * retention offer window or a feedback window. A second launch only brings the current main window
 * to the front. If startup throws, a failure event is sent, the uninstaller is launched and the
 * app exits with code -1.
 */
using Languages;
using TorlaVex;
using TorlaVex.Extensions;
using NsisUninstallPopup.Extensions;
using NsisUninstallPopup.ViewModels;
using NsisUninstallPopup.Views;
using Torlavex.Analysis.Models;
using Torlavex.AppBase;
using Torlavex.AppBase.Account;
using Torlavex.Models.App;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace NsisUninstallPopup;

public partial class App
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        try
        {
            // The instance key joins the process name and the platform with an underscore, so each
            // platform gets its own key.
            var processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName + "_" + TorlaVex.AppInfo.Instance.Platform;

            await SingleInstance.Instance.ListenForActiveRequestAsync(
                doSomethingToInit: async () =>
                {
                    ConfigureApplication();
                    // Base startup runs only after the handlers, render mode and language are in
                    // place.
                    base.OnStartup(e);
                    await InitializeAsync();
                    ShowStartupWindow();
                },
                args: e?.Args,
                onSecondaryLaunch: (app, arg) =>
                {
                    // Window calls must run on the UI thread, so focusing is queued on the
                    // dispatcher.
                    app.Dispatcher.BeginInvoke(() =>
                    {
                        app.MainWindow?.FocusToTop();
                    });
                },
                processName: processName);
        }
        catch (Exception ex)
        {
            // 埋点分析
            AppManager.Current.Analysis.SendEvent(new CustomEventData()
            {
                EventName = "OpenNsisUninstallPopupFail",
                Params = new CustomEventParams { { "message", ex.Message } }
            });
            // On any startup failure, the uninstaller is launched before exiting with code -1.
            ProcessUtil.LaunchUninst();

            Current.Shutdown(-1);
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        SingleInstance.Instance.Dispose();

        base.OnExit(e);
    }

    private static void ConfigureApplication()
    {
        // Every unhandled exception is swallowed here: dispatcher exceptions are marked handled
        // and unobserved task exceptions are marked observed, so the popup keeps running.
        AppDomain.CurrentDomain.UnhandledException += (_, _) => { };
        Current.Dispatcher.UnhandledException += (_, args) => { args.Handled = true; };
        Current.DispatcherUnhandledException += (_, args) => { args.Handled = true; };
        TaskScheduler.UnobservedTaskException += (_, args) => { args.SetObserved(); };
        RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
        // Closing the main window ends the app, so whichever window is shown as main decides when
        // the app exits.
        Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

        Language.Instance.SetLanguage();
    }

    private static async Task InitializeAsync()
    {
        await TorlaVexSection.Instance.InitTorlaVexAsync();
        await TorlaVex.AppInfo.Instance.Platform.AutoLoginAsync();
        // A failed sign-info refresh is ignored, so a window is still shown.
        try
        {
            await UserSignInfoEx.UpdateUserSignInfoAsync(AppManager.Current.Account);
        }
        catch (Exception)
        {
        }
    }

    private static void ShowStartupWindow()
    {
        // The retention window appears only on this platform, and only for a user who is neither
        // VIP nor trial VIP and not signed; a null SignInfo counts as not signed.
        if (AppManager.Current.AppInfo.Platform
                is Torlavex.Models.App.PublishPlatform.NsisUnInstaller_情感推广
            && !(AppManager.Current.Account.User.IsVip || AppManager.Current.Account.User.IsTrialVip)
            && AppManager.Current.Account.User.SignInfo?.IsSign != true)
        {
            var result = AppManager.Current.Payment.OpenCustomGoodsWindow<RetainView>(
                viewModelBuilder: () => new RetainViewModel { Source = "卸载挽留" },
                owner: null,
                configure: null);
            // A true result starts the main app and shuts this one down.
            if (result)
            {
                ProcessUtil.LaunchMainApp();
                Current.Shutdown();
            }
            return;
        }
        else
        {
            // The feedback window becomes MainWindow, so closing it exits the app.
            var feedBackView = new FeedbackView();
            Current.MainWindow = feedBackView;
            feedBackView.Show();
        }
    }
}
