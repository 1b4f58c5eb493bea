/*
 * Maps race numbers 1 to 19 to display names read from a string resource table, through an enum or
 * a plain int indexer; numbers outside that range give null.
 */
using System.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TRace
    {
        private const int NUM_RACES = 19;

        public enum RaceID {
            race1 = 1,
            race2,
            race3,
            race4,
            race5,
            race6,
            race7,
            race8,
            race9,
            race10,
            race11,
            race12,
            race13,
            race14,
            race15,
            race16,
            race17,
            race18,
            race19
        } ;

        protected X2Core.StringResources.Resources m_strings;

        public TRace(X2Core.StringResources.Resources strings)
	    {
            m_strings = strings;
        }

        public int Count
        {
            get
            {
                return NUM_RACES;
            }
        }

        /// <summary>
        /// Uses the enum's numeric value, so race1 reads entry 1 and race19 reads entry 19 through
        /// the int indexer below.
        /// </summary>
        public string this[RaceID race]
        {
            get
            {
                return this[(int)race];
            }
        }

        public string this[int index]
        {
            get
            {
                // Guards the 1 to 19 range; for example, 0 or 20 returns null without calling the
                // string resources.
                if (index < 1 || index > NUM_RACES) return null;

                // Both the race number and the fixed 1266 are passed to the resource lookup, and
                // only the entry's text is returned.
                string s = m_strings.GetString(1266, index).text;
                return s;
            }
        }
    }
}
