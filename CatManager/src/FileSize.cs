/*
 * Formats a byte count as a human-readable size with a binary unit prefix.
 */
using System;

namespace GALRALIX.X3E.CatManager
{
    internal class FileSize : IFormattable
    {
        long size;
        public FileSize(long size)
        {
            this.size = size;
        }

        public override string ToString()
        {
            return ToString(this.size);
        }

        public static string ToString(long value)
        {
            String[] sizes = { "", "K", "M", "G", "T" };
            double len = (double)value;
            int order = 0;
            // Divides by 1024 while the value is strictly above 1024, stopping at T; 1536 becomes
            // "1.5 KB", while exactly 1024 stays "1024 B".
            while (len > 1024 && order < sizes.Length - 1)
            {
                order++;
                len /= 1024.0;
            }
            return String.Format("{0:0.##} {1}B", len, sizes[order]);
        }

        /// <summary>
        /// The format and provider are ignored, so composite formatting always gives the default
        /// text.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            return ToString();
        }
    }
}
