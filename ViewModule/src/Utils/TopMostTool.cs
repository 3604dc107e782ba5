/*
 * Brings a WPF window to the front through user32: the window is shown in its normal state and
 * then made the foreground window. All work runs synchronously on the application dispatcher, and
 * nothing happens when there is no current application.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ViewModule.Utils
{
    public class TopMostTool
    {
        private const int HWND_TOPMOST = -1;
        private const int HWND_NOTOPMOST = -2;
        private const uint SWP_NOMOVE = 2;
        private const uint SWP_NOSIZE = 1;

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(
            string lpClassName,  // 窗口类名
            string lpWindowName);  // 窗口标题

        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        public static extern bool SetWindowPos(
            IntPtr hWnd,
            IntPtr hWndInsertAfter,
            int X,
            int Y,
            int cx,
            int cy,
            uint uFlags);

        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// A hidden main window is shown first, so it is visible and its handle exists before it is
        /// restored; cmdShow 1 is SW_SHOWNORMAL, which also restores a minimized window.
        /// </summary>
        public static void TopMostWindows()
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                if (Application.Current?.MainWindow is not null)
                {
                    if (!Application.Current.MainWindow.IsVisible)
                    {
                        Application.Current.MainWindow.Show();
                    }

                    var hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                    ShowWindowAsync(hWnd, 1);
                    SetForegroundWindow(hWnd);
                }
            });
        }

        /// <summary>
        /// The given window is not shown first; a window that has never been shown has a zero
        /// handle.
        /// </summary>
        public static void TopMostWindows(Window window)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                if (window is not null)
                {
                    var hWnd = new WindowInteropHelper(window).Handle;
                    ShowWindowAsync(hWnd, 1);
                    SetForegroundWindow(hWnd);
                }
            });
        }
    }
}
