// Stand-in for the Windows.Win32.UI.* types Microsoft.Windows.CsWin32 would generate for the functions the parts call.
namespace Windows.Win32.UI.Shell
{
    public readonly struct HDROP(nint value)
    {
        public readonly nint Value = value;

        public static explicit operator HDROP(nint value) => new(value);
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    public enum SHOW_WINDOW_CMD
    {
        SW_NORMAL = 1,
        SW_SHOWNORMAL = 1,
    }

    public enum WINDOW_MESSAGE_FILTER_ACTION : uint
    {
        MSGFLT_ALLOW = 1,
    }

    public enum CHANGE_WINDOW_MESSAGE_FILTER_FLAGS : uint
    {
        MSGFLT_ADD = 1,
    }

    public struct CHANGEFILTERSTRUCT
    {
        public uint cbSize;
        public uint ExtStatus;
    }
}
