/*
 * Shows the update manager's progress by polling it. A 500 ms timer calls RefreshView on the UI
 * thread, which copies the log, the download list and the offered plugins from
 * Program.updateManager into list views, reading the log and the downloads under locks on those
 * collections. The buttons call back into the manager to start or abort an update, save the log,
 * or queue the checked plugins for download. The timer starts in OnInstanceCreated, pauses while
 * the tab is hidden and stops on closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.X3E.Runtime;

namespace GALRALIX.X3E.InternetUpdate
{
	// "Program update" plugin: state of the update, its log per component, the downloads and the plugins on offer.
	class UpdateWindow : UserControl, IX3EditorPlugin
	{
		UpdateManager m_manager = Program.updateManager;
		Label m_state = new Label();
		Button m_check = new Button(), m_abort = new Button(), m_save = new Button(), m_install = new Button();
		ListView m_log = NewList("Time", "Component", "Message");
		ListView m_downloads = NewList("File", "Progress", "Status");
		ListView m_plugins = NewList("Plugin", "Author", "Description");
		Timer m_timer = new Timer();
		/// <summary>
		/// Number of log entries last shown; -1 makes the first refresh fill the list even when the
		/// log is empty.
		/// </summary>
		int m_logCount = -1;
		/// <summary>
		/// The component list object last shown, compared by reference, so the plugin list is
		/// rebuilt only when the manager assigns a new list.
		/// </summary>
		object m_shownComponents;

		public UpdateWindow()
		{
			FlowLayoutPanel bar = new FlowLayoutPanel();
			bar.Dock = DockStyle.Top;
			bar.Height = 34;
			m_check.Text = "Check now";
			m_abort.Text = "Abort";
			m_save.Text = "Save log...";
			m_install.Text = "Install selected";
			m_state.AutoSize = true;
			m_state.Padding = new Padding(0, 8, 0, 0);
			bar.Controls.AddRange(new Control[] { m_check, m_abort, m_save, m_state });
			m_check.Click += delegate { m_manager.StartUpdate(); };
			m_abort.Click += delegate { m_manager.AbortUpdate(); };
			m_save.Click += delegate { SaveLog(); };
			m_install.Click += delegate { Install(); };
			m_install.Dock = DockStyle.Bottom;
			m_plugins.CheckBoxes = true;

			TabControl tabs = new TabControl();
			tabs.Dock = DockStyle.Fill;
			AddPage(tabs, "Log", m_log);
			AddPage(tabs, "Downloads", m_downloads);
			AddPage(tabs, "New plugins", m_plugins).Controls.Add(m_install);
			Controls.AddRange(new Control[] { tabs, bar });

			m_timer.Interval = 500;
			m_timer.Tick += delegate { RefreshView(); };
		}

		static ListView NewList(params string[] columns)
		{
			ListView l = new ListView();
			l.View = View.Details;
			l.FullRowSelect = true;
			l.Dock = DockStyle.Fill;
			// Message and Description get 500 pixels, File gets 300, and every other column gets
			// 120.
			foreach (string c in columns)
				l.Columns.Add(c, c == "Message" || c == "Description" ? 500 : (c == "File" ? 300 : 120));
			return l;
		}

		static TabPage AddPage(TabControl tabs, string name, Control content)
		{
			TabPage p = new TabPage(name);
			p.Controls.Add(content);
			tabs.TabPages.Add(p);
			return p;
		}

		void RefreshView()
		{
			bool updating = m_manager.state == UpdateManager.Status.updating;
			m_state.Text = updating ? "Checking for updates..." : "Idle";
			// Checking and installing are blocked while an update runs, and abort is allowed only
			// during one.
			m_check.Enabled = m_install.Enabled = !updating;
			m_abort.Enabled = updating;
			try
			{
				RefreshLog();
				RefreshDownloads();
			}
			catch (InvalidOperationException)
			{
				//the update thread changed the lists meanwhile - next tick
			}
			if (m_shownComponents != m_manager.availableComponents && m_manager.availableComponents != null)
			{
				m_shownComponents = m_manager.availableComponents;
				m_plugins.Items.Clear();
				foreach (ComponentListLoader.NewComponentInfo ci in m_manager.availableComponents)
					m_plugins.Items.Add(new ListViewItem(new string[] { ci.pluginName, ci.pluginAuthor, ci.pluginDescription })).Tag = ci;
			}
		}

		void RefreshLog()
		{
			List<ListViewItem> items = new List<ListViewItem>();
			lock (m_manager.log)
				foreach (LogCategory cat in m_manager.log)
					foreach (LogEntry e in cat)
						items.Add(new ListViewItem(new string[] { e.time.ToLongTimeString(), cat.name ?? Application.ProductName, e.text }));
			// The list is rebuilt only when the entry count changes, which avoids clearing and
			// refilling it on every tick.
			if (items.Count == m_logCount) return;
			m_logCount = items.Count;
			m_log.Items.Clear();
			m_log.Items.AddRange(items.ToArray());
		}

		void RefreshDownloads()
		{
			List<ListViewItem> items = new List<ListViewItem>();
			lock (m_manager.downloads)
				foreach (FileDownload d in m_manager.downloads)
				{
					UpdateManager.FileWithStatus fws = d.tag as UpdateManager.FileWithStatus;
					string progress = "", status = "Waiting";
					if (d.request != null)
					{
						// With a known size the share is shown: 512 of 2048 bytes gives 25%. When
						// bytesTotal is 0, the raw byte count is shown instead.
						progress = d.request.bytesTotal > 0 ? string.Format("{0}%", d.request.bytesReceived * 100 / d.request.bytesTotal) : d.request.bytesReceived.ToString();
						status = d.request.requestStatus.ToString();
					}
					// States are checked in order of precedence: aborted, then a failure, then a
					// file data error, then done, and otherwise the request status or Waiting.
					if (d.aborted) status = "Aborted";
					else if (d.exception != null) status = "Failed: " + d.exception.Message;
					else if (fws != null && fws.fileDataError != null) status = fws.fileDataError;
					else if (d.response != null) status = "Done";
					items.Add(new ListViewItem(new string[] { d.name, progress, status }));
				}
			// Downloads are rebuilt on every tick because progress changes without the count
			// changing. BeginUpdate keeps the list from repainting after each item.
			m_downloads.BeginUpdate();
			m_downloads.Items.Clear();
			m_downloads.Items.AddRange(items.ToArray());
			m_downloads.EndUpdate();
		}

		void SaveLog()
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Filter = "Log files (*.log)|*.log|All files (*.*)|*.*";
				if (dlg.ShowDialog(this) == DialogResult.OK)
					lock (m_manager.log) m_manager.log.Save(dlg.FileName);
			}
		}

		void Install()
		{
			foreach (ListViewItem item in m_plugins.CheckedItems)
				m_manager.AddComponentForDownload((ComponentInfo)item.Tag);
			// A single StartUpdate run fetches every queued plugin; nothing starts when no box is
			// checked.
			if (m_plugins.CheckedItems.Count > 0) m_manager.StartUpdate();
		}

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			editor.caption = editor.tabName = editor.plugin.pluginName;
			// Asks for the list of offered plugins, which appears in the view once
			// availableComponents is set.
			m_manager.RequestComponents();
			RefreshView();
			m_timer.Start();
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
			// Polling pauses while the tab is hidden and resumes when it is shown again.
			m_timer.Enabled = visible;
		}

		void IX3EditorPlugin.OnClosing()
		{
			m_timer.Stop();
		}

		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			return null;
		}
	}
}
