/*
 * Orders strings ignoring case, using the culture-sensitive string.Compare with ignoreCase set.
 */
using System.Collections.Generic;

namespace GALRALIX.Collections
{
    public class CaseInsensitiveComparer : IComparer<string>
    {
        #region IComparer Members

        public int Compare(string x, string y)
        {
            return string.Compare(x, y, true);
        }

        #endregion
    }
}
