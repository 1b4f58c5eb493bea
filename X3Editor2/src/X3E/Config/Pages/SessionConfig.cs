/*
 * Lists the auto-saved session first and the named sessions after it, and shows the files of the
 * selected one. The user can pick the startup session or delete a named one. Closing saves the
 * sessions through the settings.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace GALRALIX.X3E.Config.Pages
{
	/// <summary>Sessions the main window saves: which one opens at startup, and deleting named ones.</summary>
	internal class SessionConfig : SettingsPage
	{
		private ListBox m_files;
		private Button m_startup;
		private Button m_delete;

		public SessionConfig()
			: base("Sessions")
		{
			AddList();
			m_startup = AddButton("Open at startup", delegate
			{
				Program.settings.sessions.activeSession = (Session)m_list.SelectedItem;
				// Refilling the list recomputes the marks from ItemText.
				Fill();
			});
			m_delete = AddButton("Delete", delegate
			{
				Program.settings.sessions.Remove((Session)m_list.SelectedItem);
				Fill();
			});
			m_files = AddRow("Files:", new ListBox { IntegralHeight = false });
		}

		private void Fill()
		{
			// The auto-saved session is prepended as an entry of its own, ahead of the named ones.
			List<Session> sessions = new List<Session> { Program.settings.sessions.autoSavedSession };
			sessions.AddRange(Program.settings.sessions);
			FillList(sessions, m_list.SelectedItem);
		}

		protected override string ItemText(object item)
		{
			Session session = (Session)item;
			string name = session == Program.settings.sessions.autoSavedSession ? "(last state)" : session.name;
			return session.isDefault ? name + " - opened at startup" : name;
		}

		protected override void LoadItem(object item)
		{
			Session session = (Session)item;
			m_files.Items.Clear();
			if (session != null)
				foreach (RecentFile file in session)
					m_files.Items.Add(string.IsNullOrEmpty(file.fileName) ? "[" + file.pluginID + "]" : file.fileName);
			m_startup.Enabled = session != null;
			// The auto-saved session can never be deleted.
			m_delete.Enabled = session != null && session != Program.settings.sessions.autoSavedSession;
		}

		public override void OnDisplayed()
		{
			Fill();
		}

		public override void OnClosing()
		{
			Program.settings.SaveSessions();
		}
	}
}
