using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace NsisUninstallPopup;

/// <summary>
/// Starts the programs installed beside this one: the NSIS uninstaller and the main program.
/// </summary>
public static class ProcessUtil
{
    private const string UninstallerName = "uninst.exe";
    private const string MainAppName = "WinUnzip.exe";

    public static void LaunchUninst() => Launch(UninstallerName);

    public static void LaunchMainApp() => Launch(MainAppName);

    /// <summary>
    /// Runs the action (which sends analytics), gives the events the given milliseconds to go out,
    /// then shuts the application down.
    /// </summary>
    public static async Task ShutdownAfterAnalysisAsync(Action action, int millisecondsDelay)
    {
        action?.Invoke();
        await Task.Delay(millisecondsDelay);
        Application.Current.Shutdown();
    }

    private static void Launch(string fileName)
    {
        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        if (File.Exists(path))
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
