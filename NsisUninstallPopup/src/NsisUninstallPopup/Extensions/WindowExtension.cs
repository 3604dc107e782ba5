/*
 * Brings a WPF window to the front by restoring it through its native handle and then asking
 * Windows to make it the foreground window.
 */
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using static Windows.Win32.Win32Api;

namespace NsisUninstallPopup.Extensions;

public static class WindowExtension
{
    public static void FocusToTop(this Window window)
    {
        // The handle is zero until the window has been created, so call this only after the window
        // has been shown or initialised.
        var windowHandle = new WindowInteropHelper(window).Handle;
        var hWnd = new HWND(windowHandle);
        ShowWindowAsync(hWnd, SHOW_WINDOW_CMD.SW_NORMAL);
        SetForegroundWindow(hWnd);
    }
}
