/*
 * Holds a file extension, its display name and an optional icon: the data a plugin gives for a
 * shell association.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using GALRALIX.X3E.Config;
using GALRALIX.Win32;

namespace GALRALIX.X3E {
	public class FileAssociation {
		public string extension;
		public string friendlyName;
		public string icon;

		/// <summary>
		/// The two-argument form leaves icon null.
		/// </summary>
		public FileAssociation(string extension, string friendlyName)
			: this(extension, friendlyName, null) {
		}

		public FileAssociation(string extension, string friendlyName, string icon) {
			this.extension = extension;
			this.friendlyName = friendlyName;
			this.icon = icon;
		}
	}
}
