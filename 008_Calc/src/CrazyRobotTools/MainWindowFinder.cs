/*
 * Finds the first visible, unowned top-level window that belongs to a given process id.
 * FindMainWindow stores the target id and clears the result in instance fields, then asks user32
 * EnumWindows to call EnumWindowsProc once per top-level window. The callback reads the stored id,
 * records the first qualifying handle and stops the enumeration. Because the search state lives in
 * fields, two searches running at once on one instance would overwrite each other.
 */
using System;
using System.Runtime.InteropServices;
using WindowInterop;

namespace CrazyRobotTools
{
   public class MainWindowFinder
    {
      private IntPtr _bestHandle;
       private int _processId;
       /// <summary>
       /// Returns IntPtr.Zero when no window of the process qualifies; the parameter shadows the
       /// field, hence the this. qualifier.
       /// </summary>
       public IntPtr FindMainWindow(int _processId)
       {
           this._processId = _processId;
           _bestHandle = IntPtr.Zero;
           WindowEnumerator.EnumWindows(EnumWindowsProc, IntPtr.Zero);
           return _bestHandle;
       }
       private bool IsMainWindow(IntPtr handle)
       {
           // Qualifies only when GetWindow finds no owner and the window is visible.
           return WindowEnumerator.GetWindow(new HandleRef(this, handle), 4 /* GW_OWNER */) == IntPtr.Zero && WindowApi.IsWindowVisible(handle) != 0;
       }
       private bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam)
       {
           int processId;
           // The returned thread id is ignored; only the out process id is compared.
           WindowEnumerator.GetWindowThreadProcessId(new HandleRef(this, hWnd), out processId);
           if (processId == _processId)
           {
               if (IsMainWindow(hWnd))
               {
                   _bestHandle = hWnd;
                   // Returning false ends EnumWindows early, so the first match in enumeration
                   // order wins.
                   return false;
               }
           }
           return true;
       }

    }
}

namespace WindowInterop
{
    public delegate bool WindowEnumProc(IntPtr hWnd, IntPtr lParam);

    internal partial class WindowEnumerator
    {
        [DllImport("USER32.DLL", EntryPoint = "GetWindow", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, ExactSpelling = true, PreserveSig = true, SetLastError = false)]
        public static extern IntPtr GetWindow(HandleRef hWnd, int command);
        [DllImport("USER32.DLL", EntryPoint = "EnumWindows", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
        public static extern bool EnumWindows(WindowEnumProc callback, IntPtr lParam);
        [DllImport("USER32.DLL", EntryPoint = "GetWindowThreadProcessId", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, ExactSpelling = false, PreserveSig = true, SetLastError = true)]
        public static extern int GetWindowThreadProcessId(HandleRef hWnd, out int processId);

        [DllImport("USER32.DLL")]
        public static extern int ShowScrollBar(IntPtr hWnd, int bar, int show);

    }
}
