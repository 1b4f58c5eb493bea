/*
 * Edits one Jobs file: a filterable list of the jobs, and a JobView on the right that shows and
 * edits the selected job. The editor must call OnInstanceCreated first, because it creates the
 * JobView and starts an empty document; OpenFile and SaveFile rely on both. Every list refresh
 * goes through ShowJobs, which rebuilds the visible rows from m_jobs using the filter, restores or
 * picks a selection and updates the job count. New, copy and delete change m_jobs directly, mark
 * the document dirty and then refresh the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core.X2FD;
using File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;

namespace GALRALIX.X3E.JobEditor {
	/// <summary>
	/// Job list with an ID/name filter on the left, the JobView of the selected job on the right.
	/// </summary>
	internal class MainWindow : UserControl, IX3EditorDocumentPlugin {
		private IX3Editor m_editor;
		private JobList m_jobs;
		private JobView m_jobView;
		private FilterSettings m_filterSettings = FilterSettings.name;

		private SplitContainer mainSplitter = new SplitContainer();
		private ListView jobView = new ListView();
		private TextBox filterText = new TextBox();
		private RadioButton rbFilterID = new RadioButton();
		private RadioButton rbFilterName = new RadioButton();
		private MenuStrip mainMenu = new MenuStrip();
		private ContextMenuStrip listMenu = new ContextMenuStrip();
		private StatusStrip statusBar = new StatusStrip();
		private ToolStripStatusLabel countLabel = new ToolStripStatusLabel();

		public MainWindow() {
			jobView.View = View.Details;
			jobView.FullRowSelect = true;
			jobView.HideSelection = false;
			jobView.MultiSelect = false;
			jobView.Dock = DockStyle.Fill;
			jobView.Columns.Add("ID", 60);
			jobView.Columns.Add("Name", 150);
			jobView.ContextMenuStrip = listMenu;
			jobView.ItemSelectionChanged += delegate { ShowSelectedJob(); };
			jobView.KeyDown += jobView_KeyDown;
			// The name column takes the remaining width; the 5 pixels leave a small margin.
			jobView.Resize += delegate { jobView.Columns[1].Width = jobView.ClientSize.Width - jobView.Columns[0].Width - 5; };

			filterText.Dock = DockStyle.Top;
			// Each keystroke in the filter box rebuilds the list, keeping the selected job if it
			// still matches.
			filterText.TextChanged += delegate { ShowJobs(); };
			rbFilterID.Text = "ID";
			rbFilterName.Text = "Name";
			rbFilterName.Checked = true;
			FlowLayoutPanel filterPanel = new FlowLayoutPanel();
			filterPanel.Dock = DockStyle.Top;
			filterPanel.AutoSize = true;
			filterPanel.Controls.Add(new Label { Text = "Find by:", AutoSize = true, Padding = new Padding(0, 5, 0, 0) });
			foreach (RadioButton rb in new RadioButton[] { rbFilterID, rbFilterName }) {
				rb.AutoSize = true;
				rb.CheckedChanged += Filter_Clicked;
				filterPanel.Controls.Add(rb);
			}

			mainSplitter.Dock = DockStyle.Fill;
			mainSplitter.FixedPanel = FixedPanel.Panel1;
			mainSplitter.Size = new Size(900, 600);
			mainSplitter.Panel1.Controls.AddRange(new Control[] { jobView, filterPanel, filterText });
			mainSplitter.SplitterDistance = 220;
			Controls.Add(mainSplitter);

			ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
			// MatchOnly merges these items into the host's existing Edit menu instead of adding a
			// second one.
			edit.MergeAction = MergeAction.MatchOnly;
			mainMenu.Items.Add(edit);
			// The same four items are built into both the Edit menu and the context menu.
			foreach (ToolStripItemCollection items in new ToolStripItemCollection[] { edit.DropDownItems, listMenu.Items }) {
				Size size = new Size(16, 16);
				items.Add(new ToolStripMenuItem("New job", Resources.NewDocument.ToImage(size), delegate { NewJob(); }) { ShortcutKeyDisplayString = "Ins" });
				items.Add(new ToolStripMenuItem("Copy job", Resources.Copy.ToImage(size), delegate { CopyJob(); }));
				items.Add(new ToolStripMenuItem("Delete job", Resources.Delete.ToImage(size), delegate { DeleteJob(); }) { ShortcutKeyDisplayString = "Del" });
				items.Add(new ToolStripMenuItem("Find", Resources.Find.ToImage(size), delegate { filterText.Focus(); }) { ShortcutKeyDisplayString = "Ctrl+F" });
			}
			listMenu.Opening += delegate {
				// The indexes follow the order of the loop above: 1 is Copy job and 2 is Delete
				// job.
				listMenu.Items[1].Enabled = listMenu.Items[2].Enabled = selectedJob != null;
			};
			statusBar.Items.Add(countLabel);
		}

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason) {
			m_editor = editor;
			editor.tabIcon = Properties.Resources.JobEditor_document;
			editor.menu = mainMenu;
			editor.statusbar = statusBar;

			// the type files, ware lists and job wings are read from the editor's file system
			m_jobView = new JobView(editor);
			m_jobView.Dock = DockStyle.Fill;
			m_jobView.Visible = false;
			// FindListItem returns null when the changed job is filtered out; UpdateItem ignores
			// null.
			m_jobView.JobChanged += delegate(object sender, Job job) { UpdateItem(FindListItem(job)); };
			mainSplitter.Panel2.Controls.Add(m_jobView);

			// a new document: no jobs, of the newest version
			SetJobs(new JobList(JobLoader.SUPPORTED_VERSIONS[JobLoader.SUPPORTED_VERSIONS.Length - 1]));
		}

		void IX3EditorDocumentPlugin.OpenFile(string fileName) {
			SetJobs(new JobLoader(m_editor).Load(fileName));
			UpdateCaption(fileName);
		}

		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex) {
			// Save keeps the file's compression; Save As compresses a .pck file
			FileType type = File.GetCompression(fileName);
			if (filterIndex != -1) {
				type = string.Compare(Path.GetExtension(fileName), ".pck", true) == 0 ? m_editor.settings.compressionType : FileType.plain;
			}
			using (File file = File.OpenConvert(fileName, CreateDisposition.CreateAlways, type))
			using (JobWriter writer = new JobWriter()) {	// disposed first: flushes the text before the file is stored
				writer.Write(file, m_jobs);
			}
			UpdateCaption(fileName);
			m_editor.dirty = false;
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible) {
		}

		void IX3EditorPlugin.OnClosing() {
		}

		object IX3EditorPlugin.OnCommand(string sender, string comand, object[] args) {
			return null;
		}

		private void SetJobs(JobList jobs) {
			m_jobs = jobs;
			// The JobView gets the same list instance, so both sides see the same jobs.
			m_jobView.jobs = jobs;
			ShowJobs();
		}

		private void UpdateCaption(string fileName) {
			m_editor.tabName = Path.GetFileName(fileName);
			// For example, a file jobs.pck at version 3 gives the tab "jobs.pck" and the caption
			// "<full path> (Ver. 3)".
			m_editor.caption = string.Format("{0} (Ver. {1})", fileName, m_jobs.version);
		}

		#region Job list
		private Job selectedJob {
			get { return jobView.SelectedItems.Count > 0 ? (Job)jobView.SelectedItems[0].Tag : null; }
		}

		private bool Filter(Job job) {
			string text = m_filterSettings == FilterSettings.id ? job.id.ToString() : job.safeName;
			// An empty filter matches every job. The match is a case-insensitive substring test,
			// so the ID filter "12" matches 12, 112 and 1200. A job without a safeName never
			// matches a non-empty filter.
			return filterText.Text.Length == 0 || (text != null && text.IndexOf(filterText.Text, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		private void Filter_Clicked(object sender, EventArgs e) {
			// CheckedChanged fires for both radio buttons, once for the one unchecked and once for
			// the one checked; acting only on the checked one refreshes the list once.
			if (((RadioButton)sender).Checked) {
				m_filterSettings = rbFilterID.Checked ? FilterSettings.id : FilterSettings.name;
				ShowJobs();
			}
		}

		private void ShowJobs() {
			ShowJobs(selectedJob);
		}

		private void ShowJobs(Job select) {
			jobView.BeginUpdate();
			jobView.Items.Clear();
			foreach (Job job in m_jobs) {
				if (Filter(job)) {
					ListViewItem item = new ListViewItem(new string[] { "", "" });
					item.Tag = job;
					UpdateItem(item);
					jobView.Items.Add(item);
				}
			}
			jobView.EndUpdate();

			// The job to select is kept if it is still visible; otherwise the first visible row is
			// selected, if there is one.
			ListViewItem selected = FindListItem(select);
			if (selected == null && jobView.Items.Count > 0) {
				selected = jobView.Items[0];
			}
			if (selected != null) {
				selected.Selected = selected.Focused = true;
				selected.EnsureVisible();
			}
			// Called explicitly so the JobView also updates, or hides, when no row is selected.
			ShowSelectedJob();
			// For example "3 of 10 jobs", when 3 of 10 jobs pass the filter.
			countLabel.Text = string.Format("{0} of {1} jobs", jobView.Items.Count, m_jobs.Count);
		}

		private void UpdateItem(ListViewItem item) {
			if (item != null) {
				Job job = (Job)item.Tag;
				item.SubItems[0].Text = job.id.ToString();
				item.SubItems[1].Text = job.safeName;
			}
		}

		private ListViewItem FindListItem(Job job) {
			foreach (ListViewItem item in jobView.Items) {
				if (item.Tag == job) {
					return item;
				}
			}
			return null;
		}

		private void ShowSelectedJob() {
			Job job = selectedJob;
			m_jobView.Visible = job != null;
			m_jobView.ShowJob(job);
		}

		private void jobView_KeyDown(object sender, KeyEventArgs e) {
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F) {
				filterText.Focus();
			} else if (e.Modifiers == Keys.None && e.KeyCode == Keys.Insert) {
				NewJob();
			} else if (e.Modifiers == Keys.None && e.KeyCode == Keys.Delete) {
				DeleteJob();
			}
		}
		#endregion

		#region New, copy, delete
		private int GetNewJobID() {
			int id = 0;
			foreach (Job job in m_jobs) {
				id = Math.Max(id, job.id);
			}
			// One more than the highest ID, so gaps are never reused. IDs 3 and 7 give 8, and an
			// empty list gives 1.
			return id + 1;
		}

		private void NewJob() {
			Job job = new Job(m_jobs.version);
			job.id = GetNewJobID();
			// The identifier is built from the ID, for example NEW_JOB_8.
			job.identifier = "NEW_JOB_" + job.id;
			InsertJob(job);
		}

		private void CopyJob() {
			if (selectedJob != null) {
				Job job = selectedJob.Clone();
				// The copy keeps every value of the original except its ID.
				job.id = GetNewJobID();
				InsertJob(job);
			}
		}

		private void InsertJob(Job job) {
			// With no selection IndexOf returns -1, so the job is inserted at the front.
			m_jobs.Insert(m_jobs.IndexOf(selectedJob) + 1, job);
			// The filter is cleared so the new job is sure to be visible and can be selected.
			filterText.Text = "";
			ShowJobs(job);
			m_editor.dirty = true;
		}

		private void DeleteJob() {
			Job job = selectedJob;
			if (job != null && MessageBox.Show(this, string.Format("Do you really want to delete '{0}'?", job.safeName), m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				// The row index is read before the list is rebuilt, so the rows still show the
				// deleted job.
				int index = jobView.SelectedIndices[0];
				m_jobs.Remove(job);
				m_editor.dirty = true;
				// Selects the row after the deleted one, or else the one before it. For example,
				// deleting B from rows A, B, C (index 1) selects C.
				ShowJobs(index + 1 < jobView.Items.Count ? (Job)jobView.Items[index + 1].Tag : index > 0 ? (Job)jobView.Items[index - 1].Tag : null);
			}
		}
		#endregion
	}
}
