using System.Collections.Generic;

namespace GALRALIX.Collections
{
    /// <summary>
    /// Two items are equal when the comparer returns 0.
    /// </summary>
    public class DefaultEqualityComparer<T> : IEqualityComparer<T>
    {
        IComparer<T> m_comp;

        public DefaultEqualityComparer(IComparer<T> comparer)
        {
            m_comp = comparer;
        }

        public bool Equals(T x, T y)
        {
            return m_comp.Compare(x, y) == 0;
        }

        /// <summary>
        /// Every item falls into one hash bucket, so hashed lookups become linear scans.
        /// </summary>
        public int GetHashCode(T obj)
        {
            // An IComparer gives no hash, so equal items must share one value.
            return 0;
        }
    }
}
