/*
 * Wraps an entry in the Windows global atom table: Add registers a string through GlobalAddAtom
 * and keeps the returned handle, GetName reads the string back, and Free or Dispose deletes the
 * atom and zeroes the handle. Only global atoms are supported, so Add throws for a local request,
 * and an instance built as non-global reads back an empty name.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GALRALIX.Win32
{
    public class Atom : IDisposable
    {
        #region Import functions
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        private static extern short GlobalAddAtom(string lpString);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        static extern uint GlobalGetAtomName(short nAtom,
            [MarshalAs(UnmanagedType.LPTStr)] string lpBuffer, int size);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        static extern short GlobalDeleteAtom(short nAtom);
        #endregion

        public short Handle { get; private set; }
        public bool IsGlobal { get; private set; }

        public Atom(short handle, bool global)
        {
            Handle = handle;
            IsGlobal = global;
        }

        public static Atom Add(string name, bool global)
        {
            if (global)
                return new Atom(GlobalAddAtom(name), global);
            else
                throw new NotImplementedException("global false not implemented");
        }

        public string GetName()
        {
            // The buffer holds 255 characters and GlobalGetAtomName returns how many it wrote, so
            // the result is cut to that length; if len stays 0, the result is empty.
            string name = new string(' ', 255);
            int len = 0;
            if (IsGlobal)
                len = (int)GlobalGetAtomName(Handle, name, name.Length);
            return name.Substring(0, len);
        }

        public void Free()
        {
            if (IsGlobal)
                GlobalDeleteAtom(Handle);
            Handle = 0;
        }

        void IDisposable.Dispose() { Free(); }
    }
}
