/*
 * Edits one per-user setting, the template folder, as a settings page: the user types the path in
 * a text box or picks it with a browse button. OnDisplayed loads the path from the current user's
 * settings and OnClosing writes it back. OnCreated must run first, because both of those use the
 * settings object it stores.
 */
using System;
using System.Windows.Forms;

namespace GALRALIX.X3E.TDebugger
{
	/// <summary>Where the templates are: every file in this folder is offered as a template.</summary>
	internal class SettingsPage : UserControl, IX3SettingsPage
	{
		/// <summary>
		/// Key under which the folder path is stored in the current user's settings root.
		/// </summary>
		public const string TEMPLATE_FOLDER = "TemplateFolder";

		TextBox m_folder = new TextBox { Dock = DockStyle.Fill };
		Settings m_settings;

		public SettingsPage()
		{
			Button browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
			browse.Click += delegate
			{
				using (FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = m_folder.Text })
					if (dlg.ShowDialog(this) == DialogResult.OK)
						m_folder.Text = dlg.SelectedPath;
			};
			// Docking is applied from the last added control back. So the browse button takes the
			// right edge before the text box fills the rest of the row, and the label added after
			// the row docks above it.
			Panel row = new Panel { Dock = DockStyle.Top, Height = browse.Height };
			row.Controls.Add(m_folder);
			row.Controls.Add(browse);
			Controls.Add(row);
			Controls.Add(new Label { Text = "Template folder:", Dock = DockStyle.Top, AutoSize = true });
		}

		void IX3SettingsPage.OnCreated(IX3SettingsManager manager)
		{
			m_settings = manager.settings;
			manager.pageName = "TDebugger";
		}

		void IX3SettingsPage.OnDisplayed()
		{
			m_folder.Text = m_settings.currentUserRoot.GetStringValue(TEMPLATE_FOLDER);
		}

		void IX3SettingsPage.OnClosing()
		{
			m_settings.currentUserRoot.SetValue(TEMPLATE_FOLDER, m_folder.Text);
		}
	}
}
