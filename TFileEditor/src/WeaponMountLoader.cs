/*
 * Fills a weapon mount's two GroupListBoxes from a weapon list. In the older format each weapon is
 * its own group. In X3TC mode or newer, weapons are gathered by subtype, and each group lists its
 * weapons' safe names. Groups are sorted by name, and the caller's delegate decides whether each
 * group goes to the compatible list or the available list.
 */
using System;
using System.Collections.Generic;

using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.UI;

namespace GALRALIX.X3E.TFileEditor
{
	class WeaponMountLoader
	{
		public delegate bool IsWeaponMountedDelegate(GroupListBox.Item item);
		private bool m_x3TcOrBetter;

		public WeaponMountLoader(bool x3TcOrNewer)
		{
			m_x3TcOrBetter = x3TcOrNewer;
		}

		public void LoadCompatibleWeapons(WeaponsMount mount, TObjectList<TObject> weapons, IsWeaponMountedDelegate checkWeapon)
		{
			var groupDict = new Dictionary<string, WeaponGroup>(weapons.Count);
			var groupList = new List<WeaponGroup>();

			WeaponGroup group;

			foreach (var weapon in weapons)
			{
				if (!m_x3TcOrBetter)
				{
					// In the older format each group is a single weapon with no sub-lines.
					group = new WeaponGroup(weapon.safeName, weapon);
					groupList.Add(group);
				}
				else
				{
					// The first weapon seen for a subtype becomes that group's tag object, and
					// later weapons only add their names.
					if (!groupDict.TryGetValue(weapon.subtype, out group))
					{
						group = new WeaponGroup(weapon.subtype, weapon);
						groupDict.Add(group.name, group);
						groupList.Add(group);
					}
					group.weapons.Add(weapon.safeName);
				}
			}

			// sort the weapons
			groupList.Sort();

			// Both lists are cleared and refilled between BeginUpdate and EndUpdate, so each list
			// repaints only once.
			mount.availableWeapons.BeginUpdate();
			mount.availableWeapons.Items.Clear();

			mount.compatibleWeapons.BeginUpdate();
			mount.compatibleWeapons.Items.Clear();

			GroupListBox.Item item;

			foreach (var wg in groupList)
			{
				item = new GroupListBox.Item(wg.name);
				item.tag = wg.laser;
				item.subItems.AddRange(wg.weapons);

				// The delegate is given the finished item, with its tag and sub-lines already set.
				if (checkWeapon(item))
				{
					mount.compatibleWeapons.Items.Add(item);
				}
				else
				{
					mount.availableWeapons.Items.Add(item);
				}
			}

			mount.compatibleWeapons.EndUpdate();
			mount.availableWeapons.EndUpdate();
		}

		class WeaponGroup : IComparable<WeaponGroup>
		{
			public string name;
			public TObject laser;
			public List<string> weapons = new List<string>();

			public WeaponGroup(string name, TObject laser)
			{
				this.name = name;
				this.laser = laser;
			}

			/// <summary>
			/// Orders groups with a culture-sensitive comparison of their names.
			/// </summary>
			public int CompareTo(WeaponGroup other)
			{
				return name.CompareTo(other.name);
			}
		}
	}
}
