/*
 * Starts the program: unhandled UI exceptions show a tip dialog, then the language is set, the
 * arguments are read, the container and views are registered, background tasks are started and the
 * home window is shown.
 */
using System.Windows;
using Languages;
using ViewModule.ViewModels;
using ViewModule.Views;
using VipUnit.Extensions;

namespace WinUnzip;

public partial class App
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // An unhandled exception shows the tip instead of ending the program.
        DispatcherUnhandledException += (_, args) =>
        {
            args.Handled = true;
            WinTypeDialog.ShowDialog<ExceptionTipView, ExceptionTipViewModel>().GetResultAsync<bool>();
        };
        Language.Instance.SetLanguage();
        Bootstrapper.ReadCommandLine(e.Args);
        // The views go into the very container that CreateContainer has just built and handed to
        // ContainerLocator.
        Bootstrapper.RegisterViews(Bootstrapper.CreateContainer());
        Bootstrapper.StartTasks();
        MainWindow = new HomePageView();
        MainWindow.Show();
    }
}
