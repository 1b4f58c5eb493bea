/*
 * Converts between a 32-bit integer and a four-character ASCII code, with the first character in
 * the most significant byte.
 */
namespace GALRALIX.Data {
    using System;
    using System.Text;

    public static class FourCC {
        public static string Parse(int value) {
            // Masking before shifting keeps each byte in 0..255, even for negative values;
            // 0x41424344 gives "ABCD".
            var chars = new byte[] {(byte)((value & 0xFF000000) >> 24),
                                    (byte)((value & 0xFF0000) >> 16),
                                    (byte)((value & 0xFF00) >> 8),
                                    (byte)(value & 0xFF)};
            return Encoding.ASCII.GetString(chars);
        }

        public static int Create(string text) {
            if (text.Length != 4) {
                throw new ArgumentException("String must be exactly 4 characters long.");
            }
            var chars = Encoding.ASCII.GetBytes(text);
            // "ABCD" gives 0x41424344; a first byte of 0x80 or more makes the result negative.
            return (chars[0] << 24) | (chars[1] << 16) | (chars[2] << 8) | chars[3];
        }
    }
}
