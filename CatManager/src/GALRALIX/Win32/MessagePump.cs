using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace GALRALIX.Win32
{
    /// <summary>
    /// A simple WinForms message pump
    /// </summary>
    internal static class MessagePump
    {
        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int GetMessage(ref Message msg, System.IntPtr hwnd, uint wMsgFilterMin, uint wMsgFilterMax);

        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool TranslateMessage(ref Message msg);

        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern System.IntPtr DispatchMessage(ref Message msg);

        /// <summary>
        /// Perform an application's message pump. This pump will run until 
        /// the callback returns false or the message queue is quit.
        /// </summary>
        public static void Run(Func<bool> callback)
        {
            // Under Mono the callback runs before any events are pumped, and it is polled every 10
            // ms whether or not messages arrive.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // no user32 message loop under Mono
                while (callback()) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                return;
            }
            Message msg = new Message();
            // While no quit message is received, dispatch the thread's messages
            while (GetMessage(ref msg, System.IntPtr.Zero, 0, 0) != 0)
            {
                // Key messages must be translated before dispatch so that the character messages
                // are posted to the queue.
                TranslateMessage(ref msg);
                DispatchMessage(ref msg);
                // The callback runs only after a message is dispatched. While the queue is empty,
                // GetMessage blocks and the callback is not polled.
                if (!callback())
                {
                    return;
                }
            }
        }
    }
}
