/*
 * P/Invoke declarations from user32 for getting and releasing a window's device context, plus a
 * Rectangle laid out sequentially to match the Win32 RECT of four ints.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Drawing;

namespace Win32
{
    class Graphics
    {
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public extern static IntPtr GetDC(IntPtr hWnd);
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public extern static int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [StructLayout(LayoutKind.Sequential)]
        public struct Rectangle
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
    }
}
