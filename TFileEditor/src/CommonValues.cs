using System;
using System.Collections.Generic;

using System.Text;
using GALRALIX.X3E.TObjects;
using GALRALIX.X2Core.StringResources;
using String = GALRALIX.X2Core.StringResources.String;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Helper class for size and race names.
	/// </summary>
	class CommonValues
	{
		const int WARE_NAMES_FIRST_ID = 10;
		const int RACE_COUNT = 19;

		public List<string> SIZE_NAMES; // a List: Mono's IList.IndexOf on a string[] throws on the null names of missing strings

		public RaceList raceNames;
		
		/// <summary>
		/// Constructor, caches some values for speed
		/// </summary>
		public CommonValues(GALRALIX.X2Core.StringResources.Resources strings)
		{
			// Entries are read by position, so the order must stay: index 0 is string 10, then 11
			// to 15.
			SIZE_NAMES = new List<string>
			{
				strings.GetString(1999,WARE_NAMES_FIRST_ID).text,	// Special
				strings.GetString(1999,11).text,	// XS
				strings.GetString(1999,12).text,	// S
				strings.GetString(1999,13).text,	// M
				strings.GetString(1999,14).text,	// L
				strings.GetString(1999,15).text,	// XL
			};

		raceNames = new RaceList();
		raceNames.Init(strings);
	}

		public class RaceList
		{
			public List<String> strings = null;
			public List<string> names;
			public void Init(GALRALIX.X2Core.StringResources.Resources strings)
			{
				this.strings = new List<String>(RACE_COUNT);
				names = new List<string>(RACE_COUNT);
				// Race ids run 1 to 19. Missing strings are skipped, except id 10, which is kept
				// under the name "Player", so strings and names stay aligned by index.
				for (int id = 1; id <= RACE_COUNT; id++)
				{
					String s = strings.GetString(1266, id);
					if (s.isValid)
					{
						this.strings.Add(s);
						this.names.Add(s.text);
					}
					else
					{
						// This is the player race (ware)
						if (id == WARE_NAMES_FIRST_ID)
						{
							this.strings.Add(s);
							this.names.Add("Player");
						}
					}
				}
			}

			/// <summary>
			/// Returns the list position, not the id. Skipped ids shift positions: if id 3 is
			/// missing, id 4 sits at index 2. Returns -1 when the id is absent.
			/// </summary>
			public int IndexOf(object value)
			{
				int id = Convert.ToInt32(value);
				int i = 0;
				foreach( String s in strings)
				{
					if (s.id == id)
						return i;
					
					i++;
				}
				return -1;
			}

			public string GetRaceFromID(int raceID)
			{
				int race = IndexOf(raceID);
				// Unknown ids show as their number.
				if (race < 0)
					return raceID.ToString();
				else
					return names[race];
			}
		}
	}
}
