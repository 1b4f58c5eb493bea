using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;

namespace GALRALIX.Drawing
{
    /// <summary>
    /// System.Icon is not capable to extract both size icons. This class will handle it.
    /// </summary>
    public static class ImageExtractor
    {
        /// <summary>
        /// This overload fills only the small-icon slot and passes IntPtr.Zero for the large one.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int ExtractIconEx(string fileName, int index, IntPtr zero, out IntPtr small, int count);

        /// <summary>
        /// This overload of the same export fills only the large-icon slot.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
        private static extern int ExtractIconEx(string fileName, int index, out IntPtr large, IntPtr zero, int count);

        /// <summary>
        /// Extract icon from a file
        /// </summary>
        /// <param name="fileName">Icon file (including a path)</param>
        /// <param name="ordinal">Index icon</param>
        /// <param name="large">Indicates large and small icon</param>
        /// <returns>Instance of an icon object</returns>
        public static Icon LoadIcon(string fileName, int ordinal, bool large)
        {
            IntPtr p;
            try
            {
                if (large)
                {
                    ExtractIconEx(fileName, ordinal, out p, IntPtr.Zero, 1);
                }
                else
                {
                    ExtractIconEx(fileName, ordinal, IntPtr.Zero, out p, 1);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // no shell32 (Mono): the file's associated icon
                return System.IO.File.Exists(fileName) ? new Icon(Icon.ExtractAssociatedIcon(fileName), large ? 32 : 16, large ? 32 : 16) : null;
            }

            // A zero handle means no icon was extracted at that ordinal, and the caller gets null
            // instead of an exception.
            return (p != IntPtr.Zero) ? Icon.FromHandle(p) : null;
        }
    }
}
