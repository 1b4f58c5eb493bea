/*
 * Wraps a handle from the Windows global heap. Allocate calls GlobalAlloc and, on failure, throws
 * an exception built from the last Win32 error. The constructors instead adopt an existing handle,
 * taking its size either from the caller or from GlobalSize. Lock returns a usable pointer and is
 * meant to be balanced by Unlock before Free releases the handle and zeroes it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GALRALIX.Win32
{
    public class GlobalMemory : IDisposable
    {
        #region Import functions
        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr GlobalAlloc(Flags uFlags, int dwBytes);

        [DllImport("kernel32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern IntPtr GlobalLock(IntPtr hGlobal);

        [DllImport("kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool GlobalUnlock(IntPtr hGlobal);

        [DllImport("kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern void GlobalFree(IntPtr hMem);

        [DllImport("kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int GlobalSize(IntPtr hGlobal);
        #endregion

        #region Flags enumeration
        [Flags]
        public enum Flags
        {
            GMEM_FIXED = 0,
            GMEM_MOVEABLE = 2,
            GMEM_ZEROINIT = 0x40,
            /// <summary>
            /// Combines moveable and zero-initialised, giving 0x42.
            /// </summary>
            GHND = GMEM_MOVEABLE | GMEM_ZEROINIT,
            GMEM_DDESHARE = 0x2000,
        }
        #endregion

        public IntPtr Handle { get; private set; }
        /// <summary>
        /// When set by Allocate, this is the requested byte count; when read through GlobalSize, it
        /// is what the heap reports for the block, which can exceed the request.
        /// </summary>
        public int Size { get; private set; }

        public GlobalMemory(IntPtr hMem, int size)
        {
            Handle = hMem;
            Size = size;
        }

        public GlobalMemory(IntPtr hMem)
        {
            Handle = hMem;
            Size = GlobalSize(Handle);
        }

        public IntPtr Lock()
        {
            IntPtr ptr = GlobalLock(Handle);
            if (ptr == IntPtr.Zero)
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            return ptr;
        }

        public bool Unlock()
        {
            return GlobalUnlock(Handle);
        }

        public void Free()
        {
            GlobalFree(Handle);
            Handle = IntPtr.Zero;
        }

        public static GlobalMemory Allocate(Flags flags, int size)
        {
            IntPtr hMem = GlobalAlloc(flags, size);
            if (hMem == IntPtr.Zero)
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            return new GlobalMemory(hMem, size);
        }

        void IDisposable.Dispose() { Free(); }
    }
}
