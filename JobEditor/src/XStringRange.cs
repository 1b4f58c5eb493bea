using System.Collections.Generic;

namespace GALRALIX.X3E.JobEditor
{
    using GALRALIX.X2Core.StringResources;

    /// <summary>
    ///     Easy access to element subranges for making parsive code and more self documenting.
    /// </summary>
    internal class XStringRange : IEnumerable<String>
    {
        /// <summary>
        /// String here is the resource string type from GALRALIX.X2Core.StringResources, not
        /// System.String.
        /// </summary>
        private Resources m_strings;
        private List<int> m_values;
        private int m_pageID;

        private class Enumerator : IEnumerator<String>
        {
            private Resources m_strings;
            private int m_pageID;
            private List<int> m_values;
            private IEnumerator<int> m_enumerator;

            public Enumerator(Resources strings, int pageID, List<int> values)
            {
                m_strings = strings;
                m_pageID = pageID;
                m_values = values;
                m_enumerator = values.GetEnumerator();
                Reset();
            }

            #region IEnumerator Members
            public String Current
            {
                get
                {
                    // Each read of Current fetches the string from the resources anew; nothing is
                    // cached.
                    return m_strings.GetString(m_pageID, m_enumerator.Current);
                }
            }

            public void Dispose()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get 
                {
                    return this.Current;
                }
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            public void Reset()
            {
                m_enumerator.Reset();
            }
            #endregion
        }

        private void Init(Resources strings, int pageID, List<int> values)
        {
            m_strings   = strings;
            m_pageID    = pageID;
            m_values    = values;
        }

        /// <summary>
        ///     Inits subrange of strings in a page with an explicit
        ///     min and maximum stringid.
        /// </summary>
        public XStringRange(Resources strings, int pageID, int min, int max)
        {
            // min equal to max is allowed and gives a range of one id.
            if(min > max)
                throw new System.ArgumentException("'min' is greater than 'max'.", "min");

            List<int> values = new List<int>(max - min);

            // Both ends are included: min 10 and max 12 give ids 10, 11 and 12.
            while(min <= max)
                values.Add(min++);

            Init(strings, pageID, values);
        }

        /// <summary>
        ///     Inits subrange of strings in a page with an explicit
        ///     list of stringids.
        /// </summary>
        public XStringRange(Resources strings, int pageID, IEnumerable<int> values)
        {
            // The ids are copied, so later changes to the caller's collection do not affect the
            // range. Order and duplicates are kept.
            Init(strings, pageID, new List<int>(values));
        }

        /// <summary>
        ///     Returns a string in the specified range or null,
        ///     if stringid is not in the range.
        /// </summary>
        public String this[int stringID]
        {
            get
            {
                // Takes a string id, not a position in the range. The Contains check is a linear
                // search.
                return m_values.Contains(stringID) ? m_strings.GetString(m_pageID, stringID) : null;
            }
        }

        #region IEnumerable Members
        public IEnumerator<String> GetEnumerator()
        {
            // Each call gives a fresh enumerator over the ids in the order they were given.
            return new Enumerator(m_strings, m_pageID, m_values);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }

    /// <summary>
    ///     A range class for easy access to page 1266 (races)
    /// </summary>
    internal class JobRace : XStringRange
    {
        /// <summary>
        /// Listed in the order of the manufacturer race columns that JobWriter writes, which is why
        /// 8 comes before 7.
        /// </summary>
        private static readonly int[] RACES  = new int[]
        {
            1,    // "Argons",
            2,    // "Boron",
            3,    // "Split",
            4,    // "Paranids",
            5,    // "Teladi",
            6,    // "Xenon",
            8,    // "Pirates",
            7,    // "Khaak",
            9,    // "Goner's",
            17,   // "Argon Task Force",
            18,   // "Terrans",
            19    // "Yaki"
        };

        public JobRace(Resources strings) : base(strings, 1266, RACES)
        {
        }
    }
}
