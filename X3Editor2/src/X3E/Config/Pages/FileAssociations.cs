/*
 * Lists one checkable entry per file type of each registered plugin, checked according to
 * IsAssociated. On closing it applies only the checks that changed and stores every checked
 * extension in the settings. It notifies the shell once if anything changed.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	/// <summary>Associates the file types the plugins offer with the editor.</summary>
	internal class FileAssociations : SettingsPage
	{
		private CheckedListBox m_files;

		public FileAssociations()
			: base("File associations")
		{
			m_files = AddRow(null, new CheckedListBox { IntegralHeight = false, CheckOnClick = true, FormattingEnabled = true });
			m_files.Format += delegate(object sender, ListControlConvertEventArgs e)
			{
				PluginFileAssociationInfo info = (PluginFileAssociationInfo)e.ListItem;
				// Shows the extension, the friendly name and the owning plugin's name, e.g. ".abc
				// Some file (Some plugin)".
				e.Value = string.Format("{0}  {1} ({2})", info.extension, info.friendlyName, Program.registeredPlugins[info.pluginID].pluginName);
			};
		}

		public override void OnDisplayed()
		{
			m_files.Items.Clear();
			foreach (RegisteredPlugin plugin in Program.registeredPlugins)
			{
				foreach (FileAssociation association in plugin.associatedFiles)
				{
					PluginFileAssociationInfo info = new PluginFileAssociationInfo(plugin.pluginID, association);
					m_files.Items.Add(info, RegFileAssociations.IsAssociated(info));
				}
			}
		}

		public override void OnClosing()
		{
			List<PluginFileClassInfo> associated = new List<PluginFileClassInfo>();
			bool changed = false;
			for (int i = 0; i < m_files.Items.Count; ++i)
			{
				PluginFileAssociationInfo info = (PluginFileAssociationInfo)m_files.Items[i];
				bool associate = m_files.GetItemChecked(i);
				// Entries whose check matches the current state are left alone. Closing without
				// edits touches nothing but the saved extension list.
				if (associate != RegFileAssociations.IsAssociated(info))
				{
					if (associate)
						RegFileAssociations.Associate(info);
					else
						RegFileAssociations.Deassociate(info);
					changed = true;
				}
				// Checked entries are collected whether they changed or not.
				if (associate)
					associated.Add(new PluginFileClassInfo(info.pluginID, info.extension));
			}
			Program.settings.SaveAssociatedExtensions(associated);
			if (changed)
				RegFileAssociations.ShellAssociationChangeNotify();
		}
	}
}
