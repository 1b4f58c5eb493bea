/*
 * Edits the update settings held by Program.updateManager. OnDisplayed copies the manager's values
 * into the controls and OnClosing writes the control values back, so changes reach the manager
 * only when the page closes. OnCreated does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALRALIX.X3E.InternetUpdate
{
	// Settings page "InternetUpdate": when to look for new versions, automatic download, parallel downloads.
	class InternetUpdateSettings : UserControl, IX3SettingsPage
	{
		CheckBox m_check = new CheckBox();
		ComboBox m_frequency = new ComboBox();
		CheckBox m_automatic = new CheckBox();
		NumericUpDown m_connections = new NumericUpDown();

		public InternetUpdateSettings()
		{
			m_check.Text = "Check for new versions at program start";
			m_check.CheckedChanged += delegate { m_frequency.Enabled = m_check.Checked; };
			m_frequency.DropDownStyle = ComboBoxStyle.DropDownList;
			// Enum.GetNames lists the names sorted by value, and the item index is used as the
			// enum value in both directions. That holds only while the CheckFrequency values run
			// 0, 1, 2 and so on.
			m_frequency.Items.AddRange(Enum.GetNames(typeof(UpdateManager.CheckFrequency)));
			m_automatic.Text = "Download updates automatically";
			m_connections.Minimum = 1;
			m_connections.Maximum = 10;
			Label frequency = new Label(), connections = new Label();
			frequency.Text = "How often:";
			connections.Text = "Maximum connections:";
			Place(m_check, 8, 8, 400);
			Place(frequency, 24, 40, 130);
			Place(m_frequency, 160, 37, 120);
			Place(m_automatic, 8, 68, 400);
			Place(connections, 8, 100, 150);
			Place(m_connections, 160, 97, 60);
		}

		void Place(Control c, int x, int y, int width)
		{
			c.SetBounds(x, y, width, c.Height);
			Controls.Add(c);
		}

		void IX3SettingsPage.OnCreated(IX3SettingsManager manager)
		{
		}

		void IX3SettingsPage.OnDisplayed()
		{
			UpdateManager um = Program.updateManager;
			m_check.Checked = um.checkForNewVersions;
			m_frequency.SelectedIndex = (int)um.versionCheckFrequency;
			// Set explicitly because CheckedChanged does not fire when the stored value equals the
			// box's current state, for example false on a fresh page, which would leave the list
			// enabled.
			m_frequency.Enabled = m_check.Checked;
			m_automatic.Checked = um.downloadAutomatically;
			// The stored count must lie within 1 to 10, because setting Value outside Minimum and
			// Maximum throws.
			m_connections.Value = um.maximumConnections;
		}

		void IX3SettingsPage.OnClosing()
		{
			UpdateManager um = Program.updateManager;
			um.checkForNewVersions = m_check.Checked;
			um.versionCheckFrequency = (UpdateManager.CheckFrequency)m_frequency.SelectedIndex;
			um.downloadAutomatically = m_automatic.Checked;
			um.maximumConnections = (int)m_connections.Value;
		}
	}
}
