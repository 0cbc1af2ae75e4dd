/*
 * Stand-in for Fendavo.Framework's Win32API, an outside library of user32 calls. Windows' user32
 * is not on these machines, so each call does its work on the WinForms controls of the running
 * process, found by handle, on the thread that owns them. Only the members the modules call are
 * here, with the Win32 values for the constants.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Fendavo.Framework
{
    public class Win32API
    {
        public const int WM_GETTEXT = 0x000D;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int CB_GETCOUNT = 0x0146;
        public const int CB_SETCURSEL = 0x014E;
        public const int SC_CLOSE = 0xF060;
        public const int GWL_STYLE = -16;
        public const int WS_DISABLED = 0x08000000;

        /// <summary>
        /// Finds the first child of parent (an open form when parent is 0) after childAfter whose
        /// class name is className and, when a title is given, whose text is title.
        /// </summary>
        public static IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string title)
        {
            Control owner = Control.FromHandle(parent);
            Control[] children = parent == IntPtr.Zero ? Application.OpenForms.Cast<Control>().ToArray()
                : owner == null ? new Control[0] : OnUi(owner, () => owner.Controls.Cast<Control>().ToArray());
            bool started = childAfter == IntPtr.Zero;
            foreach (Control child in children)
            {
                IntPtr handle = OnUi(child, () => child.Handle);
                if (started && child.GetType().Name == className && (title == null || OnUi(child, () => child.Text) == title))
                    return handle;
                started = started || handle == childAfter;
            }
            return IntPtr.Zero;
        }

        public static IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, IntPtr title)
        {
            return FindWindowEx(parent, childAfter, className, (string)null);
        }

        /// <summary>
        /// WM_GETTEXT: copies the control's text into the buffer, at most wParam - 1 characters.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, StringBuilder lParam)
        {
            Control control = Find(hWnd);
            if (msg != WM_GETTEXT)
                return 0;
            string text = OnUi(control, () => control.Text);
            if (text.Length >= wParam)
                text = text.Substring(0, Math.Max(0, wParam - 1));
            lParam.Clear().Append(text);
            return text.Length;
        }

        /// <summary>
        /// CB_GETCOUNT and CB_SETCURSEL on a ComboBox, WM_SYSCOMMAND with SC_CLOSE on a form.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, long wParam, long lParam)
        {
            Control control = Find(hWnd);
            return OnUi(control, () =>
            {
                ComboBox combo = control as ComboBox;
                if (msg == CB_GETCOUNT && combo != null)
                    return combo.Items.Count;
                if (msg == CB_SETCURSEL && combo != null)
                {
                    int index = (int)(uint)wParam;
                    if (index < -1 || index >= combo.Items.Count)
                        return -1;
                    combo.SelectedIndex = index;
                    return index;
                }
                if (msg == WM_SYSCOMMAND && wParam == SC_CLOSE)
                    (control.FindForm() ?? control as Form).Close();
                return 0;
            });
        }

        public static int SendMessage(IntPtr hWnd, int msg, long wParam, IntPtr lParam)
        {
            return SendMessage(hWnd, msg, wParam, lParam.ToInt64());
        }

        /// <summary>
        /// GWL_STYLE: carries WS_DISABLED when the control is disabled.
        /// </summary>
        public static int GetWindowLongA(IntPtr hWnd, int nIndex)
        {
            Control control = Find(hWnd);
            return nIndex == GWL_STYLE && !OnUi(control, () => control.Enabled) ? WS_DISABLED : 0;
        }

        private static Control Find(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                throw new ArgumentException("无效的窗口句柄 " + hWnd);
            return control;
        }

        private static T OnUi<T>(Control control, Func<T> work)
        {
            return control.InvokeRequired ? (T)control.Invoke(work) : work();
        }
    }
}
