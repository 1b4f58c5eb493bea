namespace GALRALIX {
    using System;

    public static class Version2 {
        /// <summary>Parses a version string ("2", "2.1", "2.1.3.4"); returns 0.0 when it is not a version.</summary>
        public static Version SafeParse(string text) {
            Version version;
            // A bare number gets ".0" appended because Version needs at least two parts, so "2"
            // becomes 2.0. Null fails to parse and gives 0.0.
            if (text != null && text.IndexOf('.') < 0)
                text += ".0";
            return Version.TryParse(text, out version) ? version : new Version(0, 0);
        }
    }
}
