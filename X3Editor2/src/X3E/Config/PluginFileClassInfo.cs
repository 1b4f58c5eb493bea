/*
 * Pairs a plugin ID with an extension and compares both ordinal case-insensitively, so ("ID",
 * ".XYZ") equals ("id", ".xyz").
 */
using System;

namespace GALRALIX.X3E.Config
{
	internal class PluginFileClassInfo : IPluginFileClassInfo
	{
		public string pluginID { get; set; }
		public string extension { get; set; }

		public PluginFileClassInfo(string pluginID, string extension)
		{
			this.pluginID = pluginID;
			this.extension = extension;
		}

		public override bool Equals(object obj)
		{
			PluginFileClassInfo other = obj as PluginFileClassInfo;
			return other != null
				&& string.Equals(pluginID, other.pluginID, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(extension, other.extension, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			// Hashes with the same case-insensitive comparer, treating null as "". Equal objects
			// hash alike, so they work as set or dictionary keys.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(pluginID ?? "") ^ StringComparer.OrdinalIgnoreCase.GetHashCode(extension ?? "");
		}
	}
}
