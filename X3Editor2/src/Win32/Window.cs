/*
 * Wraps a window handle, possibly of another process, and drives that window through user32 calls.
 * Messages go to it synchronously, a name is turned into a system-wide message number, and the
 * minimized, maximized or normal state is read with IsIconic and IsZoomed and changed with
 * ShowWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace GALRALIX.Win32
{
    /// <summary>
    /// A top-level window of any process, known by its handle.
    /// </summary>
    public class Window
    {
        #region Import functions
        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern int RegisterWindowMessage(string lpString);

        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        #endregion

        const int SW_MAXIMIZE = 3;
        const int SW_MINIMIZE = 6;
        const int SW_RESTORE = 9;

        public IntPtr Handle { get; private set; }

        public Window(IntPtr handle)
        {
            Handle = handle;
        }

        /// <summary>
        /// The user32 SendMessage returns only after the target window's thread has handled the
        /// message, and passes back that window procedure's result.
        /// </summary>
        public IntPtr SendMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(Handle, msg, wParam, lParam);
        }

        /// <summary>
        /// Returns the system-wide message number for the given name.
        /// </summary>
        public static int RegisterMessage(string name)
        {
            int msg = RegisterWindowMessage(name);
            // RegisterWindowMessage reports failure as 0; SetLastError on the import lets the last
            // Win32 error become the thrown exception.
            if (msg == 0)
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            return msg;
        }

        public FormWindowState WindowState
        {
            get
            {
                // Minimized is tested first, so Normal is returned only when neither call reports
                // a state.
                if (IsIconic(Handle))
                    return FormWindowState.Minimized;
                return IsZoomed(Handle) ? FormWindowState.Maximized : FormWindowState.Normal;
            }
            set
            {
                // Any value other than Minimized or Maximized maps to SW_RESTORE, which returns
                // the window to its normal size and position.
                ShowWindow(Handle, value == FormWindowState.Minimized ? SW_MINIMIZE : value == FormWindowState.Maximized ? SW_MAXIMIZE : SW_RESTORE);
            }
        }
    }
}
