/*
 * Declares Win32 show-window command codes and user32 imports that show, hide or restore a window,
 * bring it to the foreground and test its visibility.
 */
using System;
using System.Runtime.InteropServices;

namespace CrazyRobotTools
{
    public class WindowApi
    {
        /// <summary>
        /// Command codes passed as nCmdShow to ShowWindow, for example SW_HIDE to hide and
        /// SW_RESTORE to restore a minimized window.
        /// </summary>
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_SHOWMINNOACTIVATE = 7;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;

        [DllImport("USER32.DLL")]
        public static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("User32")]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Returns nonzero when the window is visible, so callers compare the result against 0.
        /// </summary>
        [DllImport("User32")]
        public static extern int IsWindowVisible(IntPtr hwnd);
    }
}
