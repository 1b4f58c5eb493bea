/*
 * P/Invoke wrappers for user32 message functions, with a Message struct in the field order of the
 * Win32 MSG, used to test whether the calling thread's queue is empty.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Win32
{
    class Messages
    {
        public struct Message
        {
            public IntPtr hWnd;
            public IntPtr msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public System.Drawing.Point p;
        }
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public extern static bool PeekMessage(out Message msg, IntPtr hWnd, uint messageFilterMin, uint messageFilterMax, uint flags);
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Calls PeekMessage with a zero window, a zero filter range and zero flags. It looks at
        /// every message for the thread without removing any, so true means nothing is waiting.
        /// </summary>
        static public bool isAppIdle
        {
            get
            {
                Message msg;
                return !PeekMessage(out msg, IntPtr.Zero, 0, 0, 0);
            }
        }
    }
}
