using System;

namespace GALRALIX.X3E
{
    /// <summary>
    /// Version of the game whose data are edited: the game (major) and its add-on (minor).
    /// </summary>
    public struct GameVersion
    {
        public enum MajorVersion
        {
            X2 = 2,
            X3 = 3,
            /// <summary>
            /// X3R has the same value as X3, so the two are equal and ToString may name either.
            /// </summary>
            X3R = X3,
            X3TC = 4,
            SwC = 5
        }

        public enum MinorVersion
        {
            normal = 0,
            X3TC = 1,
            X3AP = 2
        }

        public MajorVersion major;
        public MinorVersion minor;

        public GameVersion(MajorVersion major, MinorVersion minor)
        {
            this.major = major;
            this.minor = minor;
        }

        /// <summary>
        /// Gets or sets the version packed into one number (major in the high word, minor in the low word).
        /// </summary>
        public int value
        {
            // X3TC with X3AP packs to (4 << 16) | 2 = 262146.
            get { return ((int)major << 16) | (int)minor; }
            set
            {
                // 0x30001 gives X3 with minor X3TC. There is no range check, so unknown numbers
                // become undefined enum values.
                major = (MajorVersion)(value >> 16);
                minor = (MinorVersion)(value & 0xFFFF);
            }
        }

        public static bool operator ==(GameVersion a, GameVersion b)
        {
            return a.major == b.major && a.minor == b.minor;
        }

        public static bool operator !=(GameVersion a, GameVersion b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is GameVersion && this == (GameVersion)obj;
        }

        public override int GetHashCode()
        {
            // Equal versions pack to the same value, which keeps the hash code consistent with ==.
            return value;
        }
    }
}
