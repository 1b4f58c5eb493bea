/*
 * Generic maximum of two values; when they compare equal, b is returned.
 */
namespace GALRALIX {
    using System;

    public static class Math2 {
        public static T Max<T>(T a, T b) where T : IComparable<T> {
            return a.CompareTo(b) > 0 ? a : b;
        }
    }
}
