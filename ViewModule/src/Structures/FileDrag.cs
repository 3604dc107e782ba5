/*
 * Receives files dropped onto a WPF window through the classic Windows drop message instead of OLE
 * drag and drop. AddHook attaches a message hook to HWndSource, registers the window for file
 * drops, and lets the drop messages through the message filter. When a drop arrives, the hook
 * reads each path and the drop point and raises DragAction. HWndSource must be set before AddHook.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;
using Point = System.Drawing.Point;

namespace ViewModule.Structures
{
    public unsafe class FileDrag
    {
        public event Action<string[], Point> DragAction;

        // Windows 消息常量
        private const uint WmCopyGlobalData = 0x0049;
        private const uint WmCopyData = 0x004A;
        private const uint WmDropFiles = 0x233;


        public HwndSource HWndSource { get; set; }

        /// <summary>
        /// 避免管理员权限下拖放失效
        /// </summary>
        /// <param name="handle"></param>
        private void ChangeMessageFilter(nint handle)
        {
            var os = Environment.OSVersion;
            // ChangeWindowMessageFilter exists from Windows 6.0 and ChangeWindowMessageFilterEx
            // from 6.1, so older systems skip the filter entirely.
            var isSupportFilter = os.Version >= new Version(6, 0);
            var isSupportFilterEx = os.Version >= new Version(6, 1);
            if (!isSupportFilter) return;
            var changeFilterStruct = new CHANGEFILTERSTRUCT()
            {
                cbSize = (uint)sizeof(CHANGEFILTERSTRUCT)
            };
            // All three messages are allowed, because a drop from a process with lower integrity
            // is blocked unless each of them can reach an elevated window.
            foreach (var message in new[] { WmCopyGlobalData, WmCopyData, WmDropFiles })
            {
                if (isSupportFilterEx)
                {
                    Win32Api.ChangeWindowMessageFilterEx((HWND)handle, message,
                        WINDOW_MESSAGE_FILTER_ACTION.MSGFLT_ALLOW,
                        &changeFilterStruct);
                }
                else
                    Win32Api.ChangeWindowMessageFilter(message, CHANGE_WINDOW_MESSAGE_FILTER_FLAGS.MSGFLT_ADD);
            }
        }

        public void AddHook()
        {
            // Removing first keeps repeated AddHook calls from adding the same hook twice.
            RemoveHook();
            // Without a source there is no window to hook yet.
            if (HWndSource == null) return;
            HWndSource.AddHook(Hook);
            // Revoking any OLE drop target makes the window receive the drop message handled in
            // Hook.
            Win32Api.RevokeDragDrop((HWND)HWndSource.Handle);
            Win32Api.DragAcceptFiles((HWND)HWndSource.Handle, true);
            ChangeMessageFilter(HWndSource.Handle);
        }

        public void RemoveHook()
        {
            HWndSource?.RemoveHook(Hook);
        }

        private nint Hook(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == WmDropFiles)
            {
                // Passing index 0xFFFFFFFF with no buffer makes DragQueryFile return the number of
                // dropped files instead of a path.
                var fileCount = Win32Api.DragQueryFile((HDROP)wparam, 0xFFFFFFFF, null, 0);
                if (fileCount == 0) return IntPtr.Zero;
                Win32Api.DragQueryPoint((HDROP)wparam, out var point);
                var paths = new string[fileCount];
                for (uint i = 0; i < fileCount; i++)
                {
                    // With no buffer, the call returns the path length without the terminator.
                    // Zero-length entries are skipped, which leaves that slot in paths as null.
                    var pathLength = Win32Api.DragQueryFile((HDROP)wparam, i, null, 0);
                    if (pathLength == 0)
                        continue;
                    var bufferSize = pathLength + 1; // +1 for null terminator
                    var path = (char*)Marshal.AllocCoTaskMem((int)bufferSize * sizeof(char));
                    try
                    {
                        var length = Win32Api.DragQueryFile((HDROP)wparam, i, new PWSTR(path), bufferSize);
                        if (length > 0)
                        {
                            // Only the returned number of characters is copied, so the null
                            // terminator is not part of the string.
                            paths[i] = new string(path, 0, (int)length);
                        }
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem((IntPtr)path); // 释放分配的非托管内存
                    }
                }
                // 完成拖放操作释放内存
                Win32Api.DragFinish((HDROP)wparam);
                DragAction?.Invoke(paths, point);
                // Marking the message handled keeps WPF from processing the drop a second time.
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
