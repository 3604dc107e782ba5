// Stand-in for the Windows.Win32.Win32Api class Microsoft.Windows.CsWin32 would generate (className "Win32Api"):
// the user32 / shell32 / ole32 / kernel32 functions the parts call, as plain DllImports.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

public static unsafe class Win32Api
{
    [DllImport("user32")]
    public static extern BOOL SetForegroundWindow(HWND hWnd);

    [DllImport("user32")]
    public static extern BOOL ShowWindowAsync(HWND hWnd, SHOW_WINDOW_CMD nCmdShow);

    [DllImport("user32")]
    public static extern void SwitchToThisWindow(HWND hwnd, BOOL fUnknown);

    [DllImport("user32")]
    public static extern HWND GetDesktopWindow();

    [DllImport("user32", SetLastError = true)]
    public static extern BOOL ChangeWindowMessageFilterEx(HWND hwnd, uint message, WINDOW_MESSAGE_FILTER_ACTION action, CHANGEFILTERSTRUCT* pChangeFilterStruct);

    [DllImport("user32", SetLastError = true)]
    public static extern BOOL ChangeWindowMessageFilter(uint message, CHANGE_WINDOW_MESSAGE_FILTER_FLAGS dwFlag);

    [DllImport("ole32")]
    public static extern int RevokeDragDrop(HWND hwnd);

    [DllImport("shell32")]
    public static extern void DragAcceptFiles(HWND hWnd, BOOL fAccept);

    /// <summary>With iFile 0xFFFFFFFF, the number of dropped files; with a null buffer, the path's length without the terminator.</summary>
    [DllImport("shell32", EntryPoint = "DragQueryFileW")]
    public static extern uint DragQueryFile(HDROP hDrop, uint iFile, PWSTR lpszFile, uint cch);

    [DllImport("shell32")]
    public static extern BOOL DragQueryPoint(HDROP hDrop, out global::System.Drawing.Point ppt);

    [DllImport("shell32")]
    public static extern void DragFinish(HDROP hDrop);

    [DllImport("kernel32", EntryPoint = "LoadLibraryW", CharSet = CharSet.Unicode, SetLastError = true)]
    public static extern FreeLibrarySafeHandle LoadLibrary(string lpLibFileName);
}
