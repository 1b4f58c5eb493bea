/*
 * Registers, checks and removes per-plugin file-extension associations in the Windows shell. Each
 * plugin ID and extension is turned into a class name, which is passed on to ExtensionAssociation.
 * Associate builds a command that runs the editor's own executable with the plugin ID and the
 * opened file. Associate and Deassociate both pass the same backup class name.
 * ShellAssociationChangeNotify tells the shell that associations changed, and does nothing where
 * shell32 cannot be loaded.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using GALRALIX.Win32;

namespace GALRALIX.X3E.Config {
	/// <summary>
	/// Pairs an existing association's extension, friendly name and icon with the ID of the plugin
	/// that opens those files.
	/// </summary>
	class PluginFileAssociationInfo : FileAssociation, IPluginFileClassInfo {
		public string pluginID { get; set; }

		/// <summary>
		/// Maps the interface's extension property onto the inherited field, so both names read and
		/// write the same value.
		/// </summary>
		string IPluginFileClassInfo.extension {
			get { return base.extension; }
			set { base.extension = value; }
		}

		public PluginFileAssociationInfo(string pluginID, FileAssociation assoc)
			: base(assoc.extension, assoc.friendlyName, assoc.icon) {
			this.pluginID = pluginID;
		}
	}

	static class RegFileAssociations {
		private const string CLASS_BACKUP = "X3Editor 2 UndoClass";

		private static string GetClassName(IPluginFileClassInfo info) {
			// Only the extension is upper-cased. For example, plugin ID "script" with extension
			// "xml" gives "X3 Editor 2.scriptXMLFile".
			return string.Format("X3 Editor 2.{0}{1}File", info.pluginID, info.extension.ToUpper());
		}

		/// <summary>
		/// Overload resolution picks this version for the concrete type, as in Associate, so that
		/// registering also carries the friendly name and icon.
		/// </summary>
		private static ExtensionAssociation.AssocInfo CreateFileClassInfo(PluginFileAssociationInfo a) {
			return new ExtensionAssociation.AssocInfo(a.extension, GetClassName(a), a.friendlyName, a.icon);
		}

		/// <summary>
		/// Checking and removing only need the extension and class name, so any
		/// IPluginFileClassInfo will do.
		/// </summary>
		private static ExtensionAssociation.FileClassInfo CreateFileClassInfo(IPluginFileClassInfo a) {
			return new ExtensionAssociation.FileClassInfo(a.extension, GetClassName(a));
		}

		public static void Associate(PluginFileAssociationInfo a) {
			// Builds the quoted executable path, then --plugin: with the ID, then "%1", which the
			// shell replaces with the path of the opened file.
			string command = string.Format("\"{0}\" --plugin:{1} \"%1\"", Application.ExecutablePath, a.pluginID);
			// The returned object is not needed; the using block only disposes it at once.
			using (ExtensionAssociation.Associate(CreateFileClassInfo(a), CLASS_BACKUP, command)) {
			}
		}

		public static bool IsAssociated(IPluginFileClassInfo a) {
			return ExtensionAssociation.IsAssociated(CreateFileClassInfo(a));
		}

		public static void Deassociate(IPluginFileClassInfo a) {
			ExtensionAssociation.Deassociate(CreateFileClassInfo(a), CLASS_BACKUP);
		}

		private const int SHCNE_ASSOCCHANGED = 0x08000000;

		[System.Runtime.InteropServices.DllImport("shell32.dll", SetLastError = false)]
		[System.Security.SuppressUnmanagedCodeSecurity]
		private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

		public static void ShellAssociationChangeNotify() {
			try {
				// Flags 0 with two null items tell the shell that associations changed in general,
				// with no specific item.
				SHChangeNotify(SHCNE_ASSOCCHANGED, 0x00000000, IntPtr.Zero, IntPtr.Zero);
			}
			catch (DllNotFoundException) {	// no shell32 (Mono): nothing to notify
			}
		}
	}
}
