/*
 * Shows three interface settings when displayed and writes them back on closing, applying the
 * toolbar style at once.
 */
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	internal class InterfaceSettings : SettingsPage
	{
		private NumericUpDown m_recent;
		private CheckBox m_profileInTitle;
		private ComboBox m_renderMode;

		public InterfaceSettings()
			: base("Interface")
		{
			m_recent = AddRow("Recent files:", new NumericUpDown { Minimum = 0, Maximum = 20 });
			m_profileInTitle = AddRow(null, new CheckBox { Text = "Display game profile in window title" });
			m_renderMode = AddRow("Toolbar style:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
			// Only these two modes are offered. If the stored mode is another one, nothing is
			// selected and closing leaves the style unchanged.
			m_renderMode.Items.AddRange(new object[] { ToolStripManagerRenderMode.System, ToolStripManagerRenderMode.Professional });
		}

		public override void OnDisplayed()
		{
			m_recent.Value = Program.settings.recentEntriesCount;
			m_profileInTitle.Checked = Program.settings.displayGameProfilesInWindowTitle;
			m_renderMode.SelectedItem = Program.settings.managerRenderMode;
		}

		public override void OnClosing()
		{
			Program.settings.recentEntriesCount = (int)m_recent.Value;
			Program.settings.displayGameProfilesInWindowTitle = m_profileInTitle.Checked;
			if (m_renderMode.SelectedItem != null)
				ToolStripManager.RenderMode = Program.settings.managerRenderMode = (ToolStripManagerRenderMode)m_renderMode.SelectedItem;
		}
	}
}
