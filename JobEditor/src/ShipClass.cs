/*
 * Builds a fixed, read-only list of ship class entries, each pairing a type token with a display
 * name. The constructor walks the token table in order and looks up the name at the same position
 * in the text-id table on string page 2006. When that lookup is not valid, the token itself is
 * used as the name. After construction the list only answers reads, and every mutating member
 * throws NotSupportedException.
 */
using System.Collections.Generic;

namespace GALRALIX.X3E.JobEditor
{
    using GALRALIX.X2Core.StringResources;

    /// <summary>
    ///     Immutable.
    /// </summary>
    internal class ShipClass
    {
        /// <summary>
        /// Both fields are set only in the constructor, so an instance never changes after it is
        /// created.
        /// </summary>
        private string m_id, m_name;

        public ShipClass(string id, string name)
        {
            m_id = id;
            m_name = name;
        }

        public string id
        {
            get
            {
                return m_id;
            }
        }

        public string name
        {
            get
            {
                return m_name;
            }
        }
    }

    /// <summary>
    ///     Readonly.
    /// </summary>
    internal class ShipClasses : IList<ShipClass>
    {
        private List<ShipClass> m_list;

        /// <summary>
        /// Order matters here: entry i is named by TEXT_IDS[i], so both tables must keep the same
        /// length and order, with 27 entries each.
        /// </summary>
        private static readonly List<string> SHIP_CLASSES_TC = new List<string>
        {
            { "OBJ_SHIP_M0" },
            { "OBJ_SHIP_M1" },
            { "OBJ_SHIP_M2" },
            { "OBJ_SHIP_M3" },
            { "OBJ_SHIP_M4" },
            { "OBJ_SHIP_M5" },
            { "OBJ_SHIP_M6" },
            { "OBJ_SHIP_M7" },
            { "OBJ_SHIP_M8" },
            { "OBJ_SHIP_TP" },
            { "OBJ_SHIP_TS" },
            { "OBJ_SHIP_TM" },
            { "OBJ_SHIP_TL" },
            { "OBJ_SHIP_TS_PIRATE" },
            { "OBJ_SHIP_TL_PIRATE" },
            { "OBJ_SHIP_GONER" },
            { "OBJ_SHIP_UFO" },
            { "OBJ_SHIP_ASTRONAUT" },
            { "OBJ_SATELLITE" },
            { "OBJ_SATELLITE2" },
            { "OBJ_BEACON" },
            { "OBJ_MINE" },
            { "OBJ_ORBITALLASER" },
            { "OBJ_FIGHTDRONE" },
            { "OBJ_FREIGHTDRONE" },
            { "OBJ_SPACEFLY" },
            { "OBJ_SHIP_KHAAKCLUSTER" }
        };

        /// <summary>
        /// Text ids on page 2006 matched by position to SHIP_CLASSES_TC; for example OBJ_SHIP_M0
        /// takes 2020 and OBJ_SHIP_M8 takes 2142.
        /// </summary>
        private static readonly List<int> TEXT_IDS = new List<int>
        {
            { 2020 },
            { 2021 },
            { 2022 },
            { 2023 },
            { 2024 },
            { 2025 },
            { 2026 },
            { 2027 },
            { 2142 },
            { 2030 },
            { 2031 },
            { 2141 },
            { 2032 },
            { 2035 },
            { 2036 },
            { 2039 },
            { 2068 },
            { 2064 },
            { 2065 },
            { 2080 },
            { 2060 },
            { 2066 },
            { 2011 },
            { 2067 },
            { 2092 },
            { 2070 },
            { 2131 }
        };

        public ShipClasses(Resources strings)
        {
            String idf;
            ShipClass sclass;
            int index = 0;

            // The capacity equals the token table's size because exactly one entry is added per
            // token.
            m_list = new List<ShipClass>(SHIP_CLASSES_TC.Count);

            foreach(string x in SHIP_CLASSES_TC)
            {
                // index follows the foreach position, so a TEXT_IDS shorter than the token table
                // would throw ArgumentOutOfRangeException here.
                idf = strings.GetString(2006, TEXT_IDS[index]);
                // When the lookup is not valid, the raw token doubles as the display name; for
                // example, OBJ_SHIP_TM is shown as-is if text 2141 is missing.
                sclass = new ShipClass(x, idf.isValid ? idf.text : x);

                m_list.Add(sclass);
                ++index;
            }
        }

        #region IList Members

        /// <summary>
        /// ShipClass does not override Equals, so IndexOf and Contains match by reference and find
        /// only instances taken from this list.
        /// </summary>
        public int IndexOf(ShipClass item)
        {
            return m_list.IndexOf(item);
        }

        public void Insert(int index, ShipClass item)
        {
            throw new System.NotSupportedException("Collection is readonly.");
        }

        public void RemoveAt(int index)
        {
            throw new System.NotSupportedException("Collection is readonly.");
        }

        public ShipClass this[int index]
        {
            get
            {
                return m_list[index];
            }
            set
            {
                throw new System.NotSupportedException("Collection is readonly.");
            }
        }
        #endregion

        #region ICollection Members

        public void Add(ShipClass item)
        {
            throw new System.NotSupportedException("Collection is readonly.");
        }

        public void Clear()
        {
            throw new System.NotSupportedException("Collection is readonly.");
        }

        public bool Contains(ShipClass item)
        {
            return m_list.Contains(item);
        }

        public void CopyTo(ShipClass[] array, int arrayIndex)
        {
            m_list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return m_list.Count;
            }
        }

        /// <summary>
        /// Reports true so that callers checking the flag skip the mutating members, which all
        /// throw NotSupportedException.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool Remove(ShipClass item)
        {
            throw new System.NotSupportedException("Collection is readonly.");
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator<ShipClass> GetEnumerator()
        {
            // Returns the inner list's enumerator; because the list is never modified after
            // construction, enumeration cannot be invalidated.
            return m_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
