/*
 * Reports whether a window of type T is open in the current WPF application and, if so, brings the
 * first such window to the foreground.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace ViewModule.Extensions
{
    public static class ApplicationExtension
    {
        /// <summary>
        /// 判断某个窗体是否已经打开
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static bool IsWindowOpen<T>()
     where T : Window
        {
            var window = Application.Current.Windows.OfType<T>().FirstOrDefault();
            if (window == null)
            {
                return false;
            }
            // SetForegroundWindow needs the Win32 handle, so the WPF window is wrapped to get it.
            Win32Api.SetForegroundWindow(new HWND(new WindowInteropHelper(window).Handle));
            return true;
        }
    }
}
