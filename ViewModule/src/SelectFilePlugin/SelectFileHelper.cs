/*
 * Opens a native file-selection dialog. It loads the SelectFileDialog.dll that matches the process
 * bitness and calls its exported function, which returns a pointer to an array and the array's
 * length.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ViewModule.SelectFilePlugin
{
    public class SelectFileHelper
    {
        [DllImport("SelectFileDialog.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void OpenSelectFileDialog(out IntPtr strArray, out int length);

        /// <summary>
        /// The x64 or x86 folder is chosen by the process's bitness, which the DLL must match.
        /// </summary>
        private static string DllPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "SelectFilePlugin\\" + (Environment.Is64BitProcess ? "x64" : "x86") + "\\SelectFileDialog.dll");

        /// <summary>
        /// 通过单独线程调用才调用成功，不知道为什么
        /// </summary>
        public static bool TryOpenSelectFileDialog(out IntPtr array, out int length)
        {
            array = IntPtr.Zero;
            length = 0;
            try
            {
                // 尝试加载DLL
                using var libPtr = Windows.Win32.Win32Api.LoadLibrary(DllPath);
                if (libPtr == null || libPtr.IsInvalid) throw new Exception("Failed to load SelectFileDialog DLL");
                OpenSelectFileDialog(out array, out length);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing DLL or entry point, returns false with array set
                // to IntPtr.Zero and length set to 0.
                Console.WriteLine("Failed to load or call DLL: " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
