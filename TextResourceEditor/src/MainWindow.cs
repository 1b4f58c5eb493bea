/*
 * Hosts an editor for string resource pages inside a larger editor host: a page list on the left,
 * the selected page's strings on the right, a find panel, and a preview that renders tags. Data
 * comes either from a file loaded by OpenFile or, for a new-file template, from the host's
 * in-memory strings, and dataSource picks whichever is active. Selecting a page rebuilds the
 * string list through ShowStrings. Edit, delete, copy and paste act on whichever list has focus:
 * they change the model first, then the list items, mark the host dirty and refresh the status
 * bar. OnInstanceCreated must run before anything that touches m_editor, and OnClosing writes back
 * the view and find settings that it reads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

using GALRALIX.UI;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.StringResources;

using File = GALRALIX.X2Core.X2FD.File;
using String = GALRALIX.X2Core.StringResources.String;
using Exception = System.Exception;
using Path = System.IO.Path;

namespace GALRALIX.X3E.TextResourceEditor
{
	internal class MainWindow: UserControl, IX3EditorDocumentPlugin
	{
		/// <summary>
		/// Item found by a cross-page search. It is scrolled into view on the next timer tick
		/// rather than straight after the string list was rebuilt.
		/// </summary>
		private OwnerDrawListView.Item m_delayedFocusStringItem;
		/// <summary>
		/// One-shot timer with a 50 ms interval. It is enabled only by FindStringInAnotherPage and
		/// disables itself in m_timer_Tick.
		/// </summary>
		private Timer m_timer;
			
		private IContainer components;
		private SplitContainer mainSplitter;
		private ObjectListView pageView;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private TextListView stringView;
		private CheckBox chkShowTags;
		private SplitContainer rightSplitter;
		private GALRALIX.X3E.UI.CloseablePanel browserPanel;
		private RendererWindow stringPreview;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem newToolStripMenuItem;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private SplitContainer leftSplitter;
		private GALRALIX.X3E.UI.CloseablePanel closablePanel1;
		private Panel findPanel;
		private TextBox searchEdit;
		private RadioButton rbSearchAll;
		private RadioButton rbSearchCurrent;
		private RadioButton rbString;
		private RadioButton rbPage;
		private Button btnFindNext;
		private Button btnFindPrev;
		private GroupBox groupBox3;
		private RadioButton rbMatchID;
		private RadioButton rbMatchName;
		private GroupBox groupBox2;
		private GroupBox groupBox1;
		private MenuStrip mainMenu;
		private ToolStripMenuItem editToolStripMenuItem1;
		private ToolStripMenuItem findNextToolStripMenuItem;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ToolStripMenuItem stringPreviewToolStripMenuItem;
		private CheckBox chkUseRegex;
		private CheckBox chkWholeText;
		private ToolStripMenuItem findPreviousToolStripMenuItem;
		private ToolStripMenuItem findToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private StatusStrip statusBar;
		private ToolStripStatusLabel numPagesToolStripStatusLabel;
		private ToolStripStatusLabel numStringsToolStripStatusLabel;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem newTextResourceFileToolStripMenuItem;
		/// <summary>
		/// Host editor supplied in OnInstanceCreated. It is null until then, so every member that
		/// reads settings, the clipboard or the dirty flag depends on that call.
		/// </summary>
		private IX3Editor m_editor;
		/// <summary>
		/// Set only by OpenFile and closed in Dispose. While it is null, the view works on the
		/// host's in-memory string resources.
		/// </summary>
		private X2Core.StringResources.File m_file;

		/// <summary>
		/// Every model operation (search across pages, save, create or delete page, read-only
		/// checks) goes through this property. Swapping m_file therefore switches the whole editor
		/// between the opened file and the in-memory strings.
		/// </summary>
		private PageContainer dataSource { get { return m_file != null ? (PageContainer)m_file : (PageContainer)m_editor.stringResources; } }
		private StringTraits m_stringTraits;

		private void FindNext() { Find(true); }
		private void FindPrevious() { Find(false); }

		/// <summary>
		/// The page list's columns come from the designer, but the string list's ID and Text
		/// columns are added here. Row contents come from the traits objects, and m_stringTraits is
		/// kept so its showTags flag can be toggled later.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			m_timer = new Timer();
			m_timer.Enabled = false;
			m_timer.Interval = 50;
			m_timer.Tick += new EventHandler(m_timer_Tick);
			pageView.traits = new PageTraits();
			m_stringTraits = new StringTraits();
			stringView.traits = m_stringTraits;
			stringView.Columns.AddRange(new string[] { "ID", "Text" });
			AssignIcons();
		}

		/// <summary>
		/// Matching is case-insensitive in all three modes. With regex checked the precompiled
		/// regex is used and pattern is ignored. With whole text checked, text "Ship" matches
		/// pattern "ship" but "My ship" does not. Otherwise it is a substring test, so "My ship"
		/// matches "SHIP".
		/// </summary>
		bool Match(Regex regex, string pattern, string text)
		{
			if (chkUseRegex.Checked)
				return regex.IsMatch(text);
			else if (chkWholeText.Checked)
				return string.Compare(text, pattern, true) == 0;
			else
				return text.ToLower().Contains(pattern.ToLower());
		}

		/// <summary>
		/// An empty search box only opens the find panel. The pattern is compiled once here so that
		/// a bad expression is reported in a message box before any list is scanned. Page or string
		/// mode is then chosen by the Find radio buttons.
		/// </summary>
		void Find(bool forward)
		{
			if (string.IsNullOrEmpty(searchEdit.Text))
			{
				ShowFind();
				return;
			}
			Regex regex = null;
			if (chkUseRegex.Checked)
			{
				try
				{
					regex = new Regex(searchEdit.Text, RegexOptions.IgnoreCase);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Find", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}
			if (rbPage.Checked)
				FindPage(regex, forward);
			else
				FindString(regex, forward);
		}

		/// <summary>
		/// The scan starts one step past the selected page, or at the first or last page when none
		/// is selected. For example, forward with no selection gives -1 + 1 = 0; backward with 5
		/// items gives 5 - 1 = 4. It stops at either end without wrapping, and leaves the selection
		/// unchanged when nothing matches.
		/// </summary>
		private void FindPage(Regex regex, bool forward)
		{
			int startIndex = pageView.SelectedItems.Count > 0 ? pageView.SelectedItems[0].Index : (forward ? -1 : pageView.Items.Count);
			int increment = forward ? 1 : -1;
			int foundIndex = -1;
			startIndex += increment;
			while (startIndex >= 0 && startIndex < pageView.Items.Count)
			{
				Page page = (Page)pageView.Items[startIndex].Tag;
				if (Match(regex, searchEdit.Text, rbMatchID.Checked ? page.id.ToString() : page.name))
				{
					foundIndex = startIndex;
					break;
				}
				startIndex += increment;
			}
			if (foundIndex >= 0)
			{
				pageView.Items[foundIndex].Selected = true;
				pageView.Items[foundIndex].Focused = true;
				pageView.Items[foundIndex].EnsureVisible();
			}
		}

		/// <summary>
		/// The current page is always searched first. Other pages are tried only if the All pages
		/// scope is selected and the current page had no match beyond the selection.
		/// </summary>
		private void FindString(Regex regex, bool forward)
		{
			bool found = FindStringInCurrentPage(regex, forward);
			if (!found && rbSearchAll.Checked)
			{
				FindStringInAnotherPage(regex, forward);
			}
		}

		/// <summary>
		/// The scan runs from the first selected string. With selection at index 2 forward, the
		/// first candidate is 3. The selection is cleared before the match is selected, so only the
		/// hit stays selected.
		/// </summary>
		private bool FindStringInCurrentPage(Regex regex, bool forward)
		{
			int startIndex = stringView.SelectedItems.Count > 0 ? stringView.SelectedItems.First.Index : (forward ? -1 : stringView.Items.Count);
			int increment = forward ? 1 : -1;
			int foundIndex = -1;
			startIndex += increment;
			while (startIndex >= 0 && startIndex < stringView.Items.Count)
			{
				MyString str = (MyString)stringView.Items[startIndex].Tag;
				if (Match(regex, searchEdit.Text, rbMatchID.Checked ? str.value.id.ToString() : str.value.text))
				{
					foundIndex = startIndex;
					break;
				}
				startIndex += increment;
			}
			if (foundIndex >= 0)
			{
				stringView.SelectedItems.Clear();
				stringView.Items[foundIndex].Selected = true;
				stringView.Items[foundIndex].EnsureVisible();
				return true;
			}
			return false;
		}

		/// <summary>
		/// The pages are walked in the data source's order rather than the list's display order.
		/// Each page is scanned from its first string going forward or its last string going
		/// backward. Selecting the matching page's list item triggers pageView_SelectedIndexChange,
		/// which rebuilds stringView, so the loop that follows searches the new items for the
		/// wrapper of the found String.
		/// </summary>
		private void FindStringInAnotherPage(Regex regex, bool forward)
		{
			Page page = this.selectedPage;
			if (page == null)
				return;

			int currentPageIndex = dataSource.IndexOf(page);
			String foundString = null;
			int increment = forward ? 1 : -1;
			currentPageIndex += increment;
			while (currentPageIndex >= 0 && currentPageIndex < dataSource.Count)
			{
				page = dataSource[currentPageIndex];
				int first = forward ? 0 : page.Count - 1;
				while (first >= 0 && first < page.Count)
				{
					String str = page[first];
					if (Match(regex, searchEdit.Text, rbMatchID.Checked ? str.id.ToString() : str.text))
					{
						foundString = str;
						break;
					}
					first += increment;
				}
				if (foundString != null)
					break;
				currentPageIndex += increment;
			}
			if (foundString != null)
			{
				currentPageIndex = pageView.Items.IndexOf(foundString.page);
				pageView.Items[currentPageIndex].Selected = true;
				pageView.Items[currentPageIndex].Focused = true;
				pageView.Items[currentPageIndex].EnsureVisible();
				stringView.SelectedItems.Clear();
				foreach (OwnerDrawListView.Item item in stringView.Items)
				{
					if (((MyString)item.Tag).value == foundString)
					{
						item.Selected = true;
						m_delayedFocusStringItem = item;
						m_timer.Enabled = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Scrolls to the item saved by a cross-page find. It then switches the timer off, so it
		/// acts at most once per search.
		/// </summary>
		void m_timer_Tick(object sender, EventArgs e)
		{
			if (m_delayedFocusStringItem != null)
			{
				m_delayedFocusStringItem.EnsureVisible();
				m_delayedFocusStringItem = null;
			}
			m_timer.Enabled = false;
		}

		/// <summary>
		/// Builds the control tree. The left splitter holds the page list above the Find panel, and
		/// the right splitter holds the Show tags box and string list above the preview. Both lists
		/// share one context menu. The menu and status bar are handed to the host in
		/// OnInstanceCreated.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainSplitter = new System.Windows.Forms.SplitContainer();
			this.leftSplitter = new System.Windows.Forms.SplitContainer();
			this.pageView = new GALRALIX.UI.ObjectListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closablePanel1 = new GALRALIX.X3E.UI.CloseablePanel();
			this.findPanel = new System.Windows.Forms.Panel();
			this.chkUseRegex = new System.Windows.Forms.CheckBox();
			this.chkWholeText = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.rbMatchID = new System.Windows.Forms.RadioButton();
			this.rbMatchName = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rbSearchCurrent = new System.Windows.Forms.RadioButton();
			this.rbSearchAll = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbPage = new System.Windows.Forms.RadioButton();
			this.rbString = new System.Windows.Forms.RadioButton();
			this.btnFindPrev = new System.Windows.Forms.Button();
			this.btnFindNext = new System.Windows.Forms.Button();
			this.searchEdit = new System.Windows.Forms.TextBox();
			this.rightSplitter = new System.Windows.Forms.SplitContainer();
			this.stringView = new GALRALIX.X3E.TextResourceEditor.TextListView();
			this.chkShowTags = new System.Windows.Forms.CheckBox();
			this.browserPanel = new GALRALIX.X3E.UI.CloseablePanel();
			this.stringPreview = new GALRALIX.X3E.TextResourceEditor.RendererWindow();
			this.mainMenu = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newTextResourceFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.findNextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findPreviousToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stringPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusBar = new System.Windows.Forms.StatusStrip();
			this.numPagesToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.numStringsToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mainSplitter.Panel1.SuspendLayout();
			this.mainSplitter.Panel2.SuspendLayout();
			this.mainSplitter.SuspendLayout();
			this.leftSplitter.Panel1.SuspendLayout();
			this.leftSplitter.Panel2.SuspendLayout();
			this.leftSplitter.SuspendLayout();
			this.contextMenu.SuspendLayout();
			this.closablePanel1.SuspendLayout();
			this.findPanel.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.rightSplitter.Panel1.SuspendLayout();
			this.rightSplitter.Panel2.SuspendLayout();
			this.rightSplitter.SuspendLayout();
			this.browserPanel.SuspendLayout();
			this.mainMenu.SuspendLayout();
			this.statusBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplitter
			// 
			this.mainSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitter.Location = new System.Drawing.Point(0, 24);
			this.mainSplitter.Name = "mainSplitter";
			// 
			// mainSplitter.Panel1
			// 
			this.mainSplitter.Panel1.Controls.Add(this.leftSplitter);
			// 
			// mainSplitter.Panel2
			// 
			this.mainSplitter.Panel2.Controls.Add(this.rightSplitter);
			this.mainSplitter.Size = new System.Drawing.Size(732, 423);
			this.mainSplitter.SplitterDistance = 244;
			this.mainSplitter.TabIndex = 0;
			// 
			// leftSplitter
			// 
			this.leftSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.leftSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.leftSplitter.IsSplitterFixed = true;
			this.leftSplitter.Location = new System.Drawing.Point(0, 0);
			this.leftSplitter.Name = "leftSplitter";
			this.leftSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// leftSplitter.Panel1
			// 
			this.leftSplitter.Panel1.Controls.Add(this.pageView);
			// 
			// leftSplitter.Panel2
			// 
			this.leftSplitter.Panel2.Controls.Add(this.closablePanel1);
			this.leftSplitter.Size = new System.Drawing.Size(244, 423);
			this.leftSplitter.SplitterDistance = 233;
			this.leftSplitter.TabIndex = 1;
			// 
			// pageView
			// 
			this.pageView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.pageView.ContextMenuStrip = this.contextMenu;
			this.pageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageView.FullRowSelect = true;
			this.pageView.HideSelection = false;
			this.pageView.Location = new System.Drawing.Point(0, 0);
			this.pageView.MultiSelect = false;
			this.pageView.Name = "pageView";
			this.pageView.Size = new System.Drawing.Size(244, 233);
			this.pageView.TabIndex = 0;
			this.pageView.UseCompatibleStateImageBehavior = false;
			this.pageView.View = System.Windows.Forms.View.Details;
			this.pageView.ItemActivate += new System.EventHandler(this.pageView_ItemActivate);
			this.pageView.Resize += new System.EventHandler(this.view_Resize);
			this.pageView.SelectedIndexChanged += new System.EventHandler(this.pageView_SelectedIndexChange);
			this.pageView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.pageView_KeyDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "ID";
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Name";
			this.columnHeader2.Width = 157;
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.editToolStripMenuItem,
            this.toolStripSeparator1,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator2,
            this.deleteToolStripMenuItem});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.contextMenu.Size = new System.Drawing.Size(157, 126);
			this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.ShortcutKeyDisplayString = "Ins";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
			this.newToolStripMenuItem.Text = "New...";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
			this.editToolStripMenuItem.Text = "Edit";
			this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(153, 6);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + C";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + V";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
			this.pasteToolStripMenuItem.Text = "Paste";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(153, 6);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.ShortcutKeyDisplayString = "Del";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// closablePanel1
			// 
			this.closablePanel1.Controls.Add(this.findPanel);
			this.closablePanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.closablePanel1.Location = new System.Drawing.Point(0, 0);
			this.closablePanel1.Name = "closablePanel1";
			this.closablePanel1.Size = new System.Drawing.Size(244, 186);
			this.closablePanel1.TabIndex = 1;
			this.closablePanel1.Text = "Find";
			this.closablePanel1.Close += new System.EventHandler(this.closablePanel1_Close);
			// 
			// findPanel
			// 
			this.findPanel.Controls.Add(this.chkUseRegex);
			this.findPanel.Controls.Add(this.chkWholeText);
			this.findPanel.Controls.Add(this.groupBox3);
			this.findPanel.Controls.Add(this.groupBox2);
			this.findPanel.Controls.Add(this.groupBox1);
			this.findPanel.Controls.Add(this.btnFindPrev);
			this.findPanel.Controls.Add(this.btnFindNext);
			this.findPanel.Controls.Add(this.searchEdit);
			this.findPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.findPanel.Location = new System.Drawing.Point(0, 14);
			this.findPanel.Name = "findPanel";
			this.findPanel.Size = new System.Drawing.Size(244, 172);
			this.findPanel.TabIndex = 0;
			// 
			// chkUseRegex
			// 
			this.chkUseRegex.AutoSize = true;
			this.chkUseRegex.Location = new System.Drawing.Point(124, 93);
			this.chkUseRegex.Name = "chkUseRegex";
			this.chkUseRegex.Size = new System.Drawing.Size(121, 17);
			this.chkUseRegex.TabIndex = 4;
			this.chkUseRegex.Text = "Regular expressions";
			this.chkUseRegex.UseVisualStyleBackColor = true;
			this.chkUseRegex.CheckedChanged += new System.EventHandler(this.chkUseRegex_CheckedChanged);
			// 
			// chkWholeText
			// 
			this.chkWholeText.AutoSize = true;
			this.chkWholeText.Location = new System.Drawing.Point(9, 93);
			this.chkWholeText.Name = "chkWholeText";
			this.chkWholeText.Size = new System.Drawing.Size(107, 17);
			this.chkWholeText.TabIndex = 3;
			this.chkWholeText.Text = "Match whole text";
			this.chkWholeText.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox3.Controls.Add(this.rbMatchID);
			this.groupBox3.Controls.Add(this.rbMatchName);
			this.groupBox3.Location = new System.Drawing.Point(124, 3);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(117, 39);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Match";
			// 
			// rbMatchID
			// 
			this.rbMatchID.AutoSize = true;
			this.rbMatchID.Location = new System.Drawing.Point(6, 16);
			this.rbMatchID.Name = "rbMatchID";
			this.rbMatchID.Size = new System.Drawing.Size(36, 17);
			this.rbMatchID.TabIndex = 0;
			this.rbMatchID.Text = "ID";
			this.rbMatchID.UseVisualStyleBackColor = true;
			// 
			// rbMatchName
			// 
			this.rbMatchName.AutoSize = true;
			this.rbMatchName.Location = new System.Drawing.Point(48, 16);
			this.rbMatchName.Name = "rbMatchName";
			this.rbMatchName.Size = new System.Drawing.Size(53, 17);
			this.rbMatchName.TabIndex = 1;
			this.rbMatchName.Text = "Name";
			this.rbMatchName.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.rbSearchCurrent);
			this.groupBox2.Controls.Add(this.rbSearchAll);
			this.groupBox2.Location = new System.Drawing.Point(3, 48);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(238, 39);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Look in";
			// 
			// rbSearchCurrent
			// 
			this.rbSearchCurrent.AutoSize = true;
			this.rbSearchCurrent.Location = new System.Drawing.Point(6, 16);
			this.rbSearchCurrent.Name = "rbSearchCurrent";
			this.rbSearchCurrent.Size = new System.Drawing.Size(86, 17);
			this.rbSearchCurrent.TabIndex = 0;
			this.rbSearchCurrent.Text = "Current page";
			this.rbSearchCurrent.UseVisualStyleBackColor = true;
			// 
			// rbSearchAll
			// 
			this.rbSearchAll.AutoSize = true;
			this.rbSearchAll.Location = new System.Drawing.Point(98, 16);
			this.rbSearchAll.Name = "rbSearchAll";
			this.rbSearchAll.Size = new System.Drawing.Size(68, 17);
			this.rbSearchAll.TabIndex = 1;
			this.rbSearchAll.Text = "All pages";
			this.rbSearchAll.UseVisualStyleBackColor = true;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbPage);
			this.groupBox1.Controls.Add(this.rbString);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(115, 39);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Find";
			// 
			// rbPage
			// 
			this.rbPage.AutoSize = true;
			this.rbPage.Location = new System.Drawing.Point(6, 15);
			this.rbPage.Name = "rbPage";
			this.rbPage.Size = new System.Drawing.Size(50, 17);
			this.rbPage.TabIndex = 0;
			this.rbPage.Text = "Page";
			this.rbPage.UseVisualStyleBackColor = true;
			this.rbPage.CheckedChanged += new System.EventHandler(this.findType_CheckedChanged);
			// 
			// rbString
			// 
			this.rbString.AutoSize = true;
			this.rbString.Location = new System.Drawing.Point(57, 15);
			this.rbString.Name = "rbString";
			this.rbString.Size = new System.Drawing.Size(52, 17);
			this.rbString.TabIndex = 1;
			this.rbString.Text = "String";
			this.rbString.UseVisualStyleBackColor = true;
			this.rbString.CheckedChanged += new System.EventHandler(this.findType_CheckedChanged);
			// 
			// btnFindPrev
			// 
			this.btnFindPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFindPrev.Location = new System.Drawing.Point(155, 142);
			this.btnFindPrev.Name = "btnFindPrev";
			this.btnFindPrev.Size = new System.Drawing.Size(84, 23);
			this.btnFindPrev.TabIndex = 7;
			this.btnFindPrev.Text = "Find previous";
			this.btnFindPrev.UseVisualStyleBackColor = true;
			this.btnFindPrev.Click += new System.EventHandler(this.btnFindPrev_Click);
			// 
			// btnFindNext
			// 
			this.btnFindNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFindNext.Location = new System.Drawing.Point(65, 142);
			this.btnFindNext.Name = "btnFindNext";
			this.btnFindNext.Size = new System.Drawing.Size(84, 23);
			this.btnFindNext.TabIndex = 6;
			this.btnFindNext.Text = "Find next";
			this.btnFindNext.UseVisualStyleBackColor = true;
			this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
			// 
			// searchEdit
			// 
			this.searchEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.searchEdit.Location = new System.Drawing.Point(3, 116);
			this.searchEdit.Name = "searchEdit";
			this.searchEdit.Size = new System.Drawing.Size(238, 20);
			this.searchEdit.TabIndex = 5;
			this.searchEdit.Enter += new System.EventHandler(this.searchEdit_Enter);
			// 
			// rightSplitter
			// 
			this.rightSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rightSplitter.Location = new System.Drawing.Point(0, 0);
			this.rightSplitter.Name = "rightSplitter";
			this.rightSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// rightSplitter.Panel1
			// 
			this.rightSplitter.Panel1.Controls.Add(this.stringView);
			this.rightSplitter.Panel1.Controls.Add(this.chkShowTags);
			// 
			// rightSplitter.Panel2
			// 
			this.rightSplitter.Panel2.Controls.Add(this.browserPanel);
			this.rightSplitter.Size = new System.Drawing.Size(484, 423);
			this.rightSplitter.SplitterDistance = 300;
			this.rightSplitter.TabIndex = 2;
			// 
			// stringView
			// 
			this.stringView.BackColor = System.Drawing.SystemColors.Window;
			this.stringView.ContextMenuStrip = this.contextMenu;
			this.stringView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.stringView.FocusedItem = null;
			this.stringView.GridLines = GALRALIX.UI.GridLineStyle.Horizontal;
			this.stringView.Location = new System.Drawing.Point(0, 17);
			this.stringView.Name = "stringView";
			this.stringView.Size = new System.Drawing.Size(484, 283);
			this.stringView.TabIndex = 0;
			this.stringView.Text = "ownerDrawListView1";
			this.stringView.ItemActivated += new GALRALIX.UI.OwnerDrawListView.ItemEventHandler(this.stringView_ItemActivated);
			this.stringView.SelectedIndexChanged += new System.EventHandler(this.stringView_SelectedIndexChanged);
			this.stringView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.stringView_KeyDown);
			// 
			// chkShowTags
			// 
			this.chkShowTags.AutoSize = true;
			this.chkShowTags.Dock = System.Windows.Forms.DockStyle.Top;
			this.chkShowTags.Location = new System.Drawing.Point(0, 0);
			this.chkShowTags.Name = "chkShowTags";
			this.chkShowTags.Size = new System.Drawing.Size(484, 17);
			this.chkShowTags.TabIndex = 1;
			this.chkShowTags.Text = "Show tags";
			this.chkShowTags.UseVisualStyleBackColor = true;
			this.chkShowTags.CheckedChanged += new System.EventHandler(this.chkShowTags_CheckedChanged);
			// 
			// browserPanel
			// 
			this.browserPanel.Controls.Add(this.stringPreview);
			this.browserPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.browserPanel.Location = new System.Drawing.Point(0, 0);
			this.browserPanel.Name = "browserPanel";
			this.browserPanel.Size = new System.Drawing.Size(484, 119);
			this.browserPanel.TabIndex = 0;
			this.browserPanel.Text = "Preview";
			this.browserPanel.Close += new System.EventHandler(this.browserPanel_Close);
			// 
			// stringPreview
			// 
			this.stringPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.stringPreview.Location = new System.Drawing.Point(0, 14);
			this.stringPreview.Name = "stringPreview";
			this.stringPreview.Size = new System.Drawing.Size(484, 105);
			this.stringPreview.TabIndex = 0;
			this.stringPreview.Text = "[b]S[/b]tring [b]p[/b]review";
			// 
			// mainMenu
			// 
			this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem1,
            this.viewToolStripMenuItem});
			this.mainMenu.Location = new System.Drawing.Point(0, 0);
			this.mainMenu.Name = "mainMenu";
			this.mainMenu.Size = new System.Drawing.Size(732, 24);
			this.mainMenu.TabIndex = 2;
			this.mainMenu.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newTextResourceFileToolStripMenuItem});
			this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// newTextResourceFileToolStripMenuItem
			// 
			this.newTextResourceFileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.newTextResourceFileToolStripMenuItem.MergeIndex = 0;
			this.newTextResourceFileToolStripMenuItem.Name = "newTextResourceFileToolStripMenuItem";
			this.newTextResourceFileToolStripMenuItem.Size = new System.Drawing.Size(210, 22);
			this.newTextResourceFileToolStripMenuItem.Text = "New Text Resource File...";
			this.newTextResourceFileToolStripMenuItem.Click += new System.EventHandler(this.newTextResourceFileToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem1
			// 
			this.editToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findNextToolStripMenuItem,
            this.findPreviousToolStripMenuItem});
			this.editToolStripMenuItem1.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
			this.editToolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
			this.editToolStripMenuItem1.Text = "&Edit";
			// 
			// findNextToolStripMenuItem
			// 
			this.findNextToolStripMenuItem.Name = "findNextToolStripMenuItem";
			this.findNextToolStripMenuItem.ShortcutKeyDisplayString = "F3";
			this.findNextToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
			this.findNextToolStripMenuItem.Text = "Find &Next";
			this.findNextToolStripMenuItem.Click += new System.EventHandler(this.findNextToolStripMenuItem_Click);
			// 
			// findPreviousToolStripMenuItem
			// 
			this.findPreviousToolStripMenuItem.Name = "findPreviousToolStripMenuItem";
			this.findPreviousToolStripMenuItem.ShortcutKeyDisplayString = "Shift + F3";
			this.findPreviousToolStripMenuItem.Size = new System.Drawing.Size(204, 22);
			this.findPreviousToolStripMenuItem.Text = "Find &Previous";
			this.findPreviousToolStripMenuItem.Click += new System.EventHandler(this.findPreviousToolStripMenuItem_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findToolStripMenuItem,
            this.stringPreviewToolStripMenuItem});
			this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// findToolStripMenuItem
			// 
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			this.findToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + F";
			this.findToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.findToolStripMenuItem.Text = "Find";
			this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
			// 
			// stringPreviewToolStripMenuItem
			// 
			this.stringPreviewToolStripMenuItem.Name = "stringPreviewToolStripMenuItem";
			this.stringPreviewToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
			this.stringPreviewToolStripMenuItem.Text = "String Preview";
			this.stringPreviewToolStripMenuItem.Click += new System.EventHandler(this.stringPreviewToolStripMenuItem_Click);
			// 
			// statusBar
			// 
			this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.numPagesToolStripStatusLabel,
            this.numStringsToolStripStatusLabel});
			this.statusBar.Location = new System.Drawing.Point(0, 447);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(732, 22);
			this.statusBar.TabIndex = 3;
			this.statusBar.Text = "statusStrip1";
			// 
			// numPagesToolStripStatusLabel
			// 
			this.numPagesToolStripStatusLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
			this.numPagesToolStripStatusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
			this.numPagesToolStripStatusLabel.Name = "numPagesToolStripStatusLabel";
			this.numPagesToolStripStatusLabel.Size = new System.Drawing.Size(71, 17);
			this.numPagesToolStripStatusLabel.Text = "[num pages]";
			this.numPagesToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// numStringsToolStripStatusLabel
			// 
			this.numStringsToolStripStatusLabel.Name = "numStringsToolStripStatusLabel";
			this.numStringsToolStripStatusLabel.Size = new System.Drawing.Size(646, 17);
			this.numStringsToolStripStatusLabel.Spring = true;
			this.numStringsToolStripStatusLabel.Text = "[num strings]";
			this.numStringsToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// MainWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainSplitter);
			this.Controls.Add(this.mainMenu);
			this.Controls.Add(this.statusBar);
			this.Name = "MainWindow";
			this.Size = new System.Drawing.Size(732, 469);
			this.mainSplitter.Panel1.ResumeLayout(false);
			this.mainSplitter.Panel2.ResumeLayout(false);
			this.mainSplitter.ResumeLayout(false);
			this.leftSplitter.Panel1.ResumeLayout(false);
			this.leftSplitter.Panel2.ResumeLayout(false);
			this.leftSplitter.ResumeLayout(false);
			this.contextMenu.ResumeLayout(false);
			this.closablePanel1.ResumeLayout(false);
			this.findPanel.ResumeLayout(false);
			this.findPanel.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.rightSplitter.Panel1.ResumeLayout(false);
			this.rightSplitter.Panel1.PerformLayout();
			this.rightSplitter.Panel2.ResumeLayout(false);
			this.rightSplitter.ResumeLayout(false);
			this.browserPanel.ResumeLayout(false);
			this.mainMenu.ResumeLayout(false);
			this.mainMenu.PerformLayout();
			this.statusBar.ResumeLayout(false);
			this.statusBar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Null when no page is selected. The page list is single-select, so index 0 is the only
		/// selection.
		/// </summary>
		Page selectedPage
		{
			get
			{
				if (pageView.SelectedItems.Count == 0)
					return null;
				return (Page)pageView.SelectedItems[0].Tag;
			}
		}

		/// <summary>
		/// Uses the last selected item, matching what the preview shows. Null when nothing is
		/// selected.
		/// </summary>
		MyString selectedString
		{
			get
			{
				if (stringView.SelectedItems.Count == 0)
					return null;
				return (MyString)stringView.SelectedItems.Last.Tag;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				// Closes the loaded resource file together with the control.
				if (m_file != null)
				{
					m_file.Close();
					m_file = null;
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Row factory for the string list. showTags decides whether the Text column shows the raw
		/// text or the tag-stripped cached text, so rows must be rebuilt after it changes.
		/// </summary>
		class StringTraits : OwnerDrawListViewTraits<MyString>
		{
			public bool showTags;
			public override void CreateListItem(OwnerDrawListView.Item item, MyString o)
			{
				item.SubItems.Clear();
				item.SubItems.Add(o.value.id.ToString());
				item.SubItems.Add(showTags ? o.value.text : o.strippedText);
			}
		}

		/// <summary>
		/// Column 0 is registered as a custom sort column, and GetObjectValue returns the integer
		/// id for it instead of the displayed text. Other columns fall back to the base behaviour.
		/// </summary>
		class PageTraits : ObjectListViewTraits<Page>
		{
			public PageTraits()
			{
				m_customSortColumns = new int[] { 0 };
			}
			public override void UpdateListItem(ListViewItem item, Page o)
			{
				item.SubItems.Clear();
				item.Text = o.id.ToString();
				item.SubItems.Add(o.name);
			}
			protected override object GetObjectValue(Page o, int idx)
			{
				if (idx == 0)
					return o.id;
				return base.GetObjectValue(o, idx);
			}
		}

		/// <summary>
		/// The X2FD source is only needed while the resource file is parsed, so it is disposed as
		/// soon as Open returns. After m_file is set, SelectLastPage and the other calls work on
		/// the file through dataSource.
		/// </summary>
		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			using (File src = File.Open(fileName))
			{
				m_file = X2Core.StringResources.File.Open(src);
			}
			pageView.Load(m_file);
			SelectLastPage();
			UpdateCaption(fileName);
			UpdateStatusBar();
		}

		private void UpdateCaption(string fileName)
		{
			m_editor.caption = fileName;
			m_editor.tabName = Path.GetFileName(fileName.Replace('\\', '/'));	// catalog names use \ also under Mono
		}

		/// <summary>
		/// Compression is chosen as follows. A filterIndex of -1 takes it from the existing file
		/// name. If that yields none, filter 1 uses the host's configured compression and any other
		/// index uses X2FD_NoHeader. So -1 on an uncompressed name ends up as NoHeader.
		/// </summary>
		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
			FileType compression = FileType.X2FD_None;
			if (filterIndex == -1)
				compression = File.GetCompression(fileName);
			if (compression == FileType.X2FD_None)
				compression = filterIndex == 1 ? m_editor.settings.compressionType : FileType.X2FD_NoHeader;
			using (File dst = File.OpenConvert(fileName, CreateDisposition.CreateAlways, compression))
			{
				this.dataSource.SaveToFile(dst);
				dst.SetLength(dst.Length);
				UpdateCaption(fileName);
			}
			m_editor.dirty = false;
		}

		// IX3EditorPlugin::OnInstanceCreated
		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			// The host gets this control's menu and status bar. The find settings are loaded
			// before the panel is shown so the radio buttons are set when it appears.
			// FindDisplayed defaults to hidden, while StringPreviewDisplayed passes 1 and so
			// defaults to shown.
			m_editor = editor;
			m_editor.menu = mainMenu;
			m_editor.statusbar = statusBar;
			editor.tabIcon = editor.plugin.pluginIcon;
			LoadFindSettings();
			if (m_editor.settings.currentUserRoot.GetIntValue("FindDisplayed") != 0)
				ShowFind();
			else
				CloseFind();
			if (m_editor.settings.currentUserRoot.GetIntValue("StringPreviewDisplayed", 1) != 0)
				ShowPreview();
			else
				ClosePreview();
			if (reason == CreateReason.NewFileTemplate)
				ShowStringsInMemory();
		}

		// IX3EditorPlugin::OnVisibilityChanged
		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
		}

		// IX3EditorPlugin::OnClosing
		void IX3EditorPlugin.OnClosing()
		{
			// Stores the values read back at the next start: the selected page id (0 when none),
			// whether the Find and preview panels are visible, and the find options.
			m_editor.settings.currentUserRoot.SetValue("LastPage", selectedPage != null ? selectedPage.id : 0);
			m_editor.settings.currentUserRoot.SetValue("FindDisplayed", leftSplitter.Panel2Collapsed ? 0 : 1);
			m_editor.settings.currentUserRoot.SetValue("StringPreviewDisplayed", rightSplitter.Panel2Collapsed ? 0 : 1);
			SaveFindSettings();
		}

		// IX3EditorPlugin::OnCommand
		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			// No commands are handled; every call returns null.
			return null;
		}

		/// <summary>
		/// Used for a new-file template. The host's in-memory resources are shown without a file,
		/// so m_file stays null and dataSource points at them.
		/// </summary>
		private void ShowStringsInMemory()
		{
			m_editor.tabName = m_editor.caption = "Strings in memory";
			pageView.Load(m_editor.stringResources);
			SelectLastPage();
			UpdateStatusBar();
		}

		/// <summary>
		/// Reselects the page saved in LastPage when it exists in the current data. Otherwise it
		/// selects the first page, but only if nothing is selected yet. Selecting fires
		/// pageView_SelectedIndexChange, which fills the string list.
		/// </summary>
		private void SelectLastPage()
		{
			int lastPage = m_editor.settings.currentUserRoot.GetIntValue("LastPage");
			Page page = dataSource.Find(lastPage);
			int itemIndex = -1;
			if (page != null)
				itemIndex = pageView.Items.IndexOf(page);
			else if (pageView.SelectedItems.Count == 0 && pageView.Items.Count > 0)
				itemIndex = 0;

			if (itemIndex >= 0)
			{
				pageView.Items[itemIndex].Selected = true;
				pageView.Items[itemIndex].Focused = true;
				pageView.Items[itemIndex].EnsureVisible();
			}
		}

		/// <summary>
		/// Gives the last column the width left over by the others, minus 25 px. For example, a 244
		/// px view with a 60 px first column leaves 244 - 60 - 25 = 159. Only the page list is
		/// wired to this handler.
		/// </summary>
		private void view_Resize(object sender, EventArgs e)
		{
			ListView view = (ListView)sender;
			int width = 0;
			for (int i = 0; i < view.Columns.Count - 1; ++i)
				width += view.Columns[i].Width;
			view.Columns[view.Columns.Count - 1].Width = view.Width - width - 25;
		}

		private void pageView_SelectedIndexChange(object sender, EventArgs e)
		{
			// A selection change also fires while the old item is deselected, with nothing
			// selected. Returning then keeps the current strings until the new page arrives.
			if (pageView.SelectedItems.Count == 0)
				return;
			// update the string view
			ShowStrings((Page)pageView.SelectedItems[0].Tag);
		}

		/// <summary>
		/// The traits only affect rows when they are created, so the current page's strings are
		/// rebuilt to show the new mode.
		/// </summary>
		private void chkShowTags_CheckedChanged(object sender, EventArgs e)
		{
			m_stringTraits.showTags = chkShowTags.Checked;
			if (selectedPage != null)
				ShowStrings(selectedPage);
		}

		/// <summary>
		/// The list is refilled between BeginUpdate and EndUpdate so it repaints once. Each String
		/// is wrapped in a new MyString, which drops any cached stripped text. Selecting the first
		/// row makes the preview follow.
		/// </summary>
		private void ShowStrings(Page page)
		{
			stringView.BeginUpdate();
			stringView.Items.Clear();
			foreach (String str in page)
				stringView.Items.Add(new MyString(str));
			stringView.EndUpdate();
			// select the first item
			if (stringView.Items.Count > 0)
				stringView.Items.First.Selected = true;
			UpdateStatusBar();
		}

		/// <summary>
		/// The preview gets the raw text with its tags, so the renderer can draw them even when the
		/// list hides them.
		/// </summary>
		private void stringView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (stringView.SelectedItems.Last != null)
				stringPreview.Text = ((MyString)stringView.SelectedItems.Last.Tag).value.text;
		}

		private void stringView_ItemActivated(OwnerDrawListView.Item item)
		{
			EditString();
		}

		private void NewString()
		{
			EditString(null);	// implies new
		}

		private void EditString()
		{
			if (selectedString != null)
				EditString(selectedString);
		}

		/// <summary>
		/// A null str means a new string is created in the selected page. Nothing happens without a
		/// selected page or when the dialog is not confirmed. An edited string keeps its wrapper,
		/// but its cached stripped text is cleared so the list shows the new text.
		/// </summary>
		private void EditString(MyString str)
		{
			if (selectedPage == null)
				return;
			StringEditor dlg = new StringEditor();
			if (dlg.ShowDialog(this, selectedPage, str != null ? str.value : null) == DialogResult.OK)
			{
				bool isNew = str == null;
				if (isNew)
					str = new MyString(dlg.theString);
				else
					str.ClearStrippedText();
				if (isNew)
					stringView.Items.Add(str);
				else
					stringView.Items.Update(str);
				FocusString(str);
				stringPreview.Text = str.value.text;
				m_editor.dirty = true;
				UpdateStatusBar();
			}
		}

		/// <summary>
		/// Expects str to already be in the string list. The selection is cleared first so only
		/// this row stays selected.
		/// </summary>
		private void FocusString(MyString str)
		{
			OwnerDrawListView.Item item = stringView.Items[stringView.Items.IndexOf(str)];
			stringView.SelectedItems.Clear();
			item.Selected = true;
			item.EnsureVisible();
		}

		private void NewPage()
		{
			EditPage(null);
		}

		private void EditPage()
		{
			if (selectedPage != null)
				EditPage(selectedPage);
		}

		/// <summary>
		/// PageEditor works against the data source and returns the resulting page in dlg.page. A
		/// null page means a new page, which is appended to the list rather than updated.
		/// </summary>
		private void EditPage(Page page)
		{
			PageEditor dlg = new PageEditor();
			if (dlg.ShowDialog(this, dataSource, page) == DialogResult.OK)
			{
				bool isNew = page == null;
				page = dlg.page;
				if (isNew)
					pageView.Items.Add(page);
				else
					pageView.Items.Update(page);
				FocusPage(page);
				m_editor.dirty = true;
				UpdateStatusBar();
			}
		}

		void FocusPage(Page page)
		{
			ListViewItem item = pageView.Items[pageView.Items.IndexOf(page)];
			item.Selected = true;
			item.EnsureVisible();
		}

		/// <summary>
		/// Edit, New and Delete in the shared context menu act on the string list only when it has
		/// focus. Edit and New otherwise act on pages, but Delete also requires the page list to
		/// have focus.
		/// </summary>
		private void editToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (stringView.Focused)
				EditString();
			else
				EditPage();
		}

		private void newToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (stringView.Focused)
				NewString();
			else
				NewPage();
		}

		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (stringView.Focused)
				DeleteString();
			else if (pageView.Focused)
				DeletePage();
		}

		/// <summary>
		/// The page is removed from the data source first, so a failure there leaves the list
		/// untouched and is shown as a warning. The next page is selected before the list item is
		/// removed because SelectNextPage needs the item's index. When the last page goes, the
		/// string list is cleared by hand because no new selection rebuilds it.
		/// </summary>
		private void DeletePage()
		{
			if (selectedPage == null)
				return;
			Page page = selectedPage;
			if (MessageBox.Show(string.Format("Do you really want to delete page {0}{1}?", page.id,
				string.IsNullOrEmpty(page.name) ? null : " " + page.name),
				m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			try
			{
				dataSource.DeletePage(page);
				SelectNextPage(page);
				pageView.Items.Remove(page);
				m_editor.dirty = true;
				UpdateStatusBar();
				if (pageView.Items.Count == 0)
					stringView.Items.Clear();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Prefers the following page and falls back to the preceding one. With 3 items, deleting
		/// index 2 selects index 1; deleting the only item selects nothing.
		/// </summary>
		private void SelectNextPage(Page page)
		{
			int index = pageView.Items.IndexOf(page);
			ListViewItem newItem;
			if (index < pageView.Items.Count - 1)
				newItem = pageView.Items[index + 1];
			else
				newItem = index > 0 ? pageView.Items[index - 1] : null;
			if (newItem != null)
			{
				pageView.SelectedItems.Clear();
				newItem.Selected = true;
				newItem.Focused = true;
				newItem.EnsureVisible();
			}
		}

		/// <summary>
		/// The model string is deleted before the list row, so the row stays if DeleteString
		/// throws.
		/// </summary>
		private void DeleteString()
		{
			if (selectedString == null)
				return;
			if (MessageBox.Show(string.Format("Do you really want to delete string {0}?", selectedString.value.id),
				m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;
			try
			{
				selectedPage.DeleteString(selectedString.value);
				stringView.Items.Remove(selectedString);
				m_editor.dirty = true;
				UpdateStatusBar();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Del and Ins act only without modifiers, so Ctrl or Shift combinations reach the
		/// shortcuts in OnKeyDown.
		/// </summary>
		private void stringView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.Delete)
				{
					DeleteString();
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Insert)
				{
					NewString();
					e.Handled = true;
				}
			}
		}

		private void pageView_ItemActivate(object sender, EventArgs e)
		{
			EditPage();
		}

		private void findToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (findToolStripMenuItem.Checked)
				CloseFind();
			else
				ShowFind();
		}

		private void ShowFind()
		{
			leftSplitter.Panel2Collapsed = false;
			findToolStripMenuItem.Checked = true;
			Field.SetFocus(searchEdit);
		}
		
		/// <summary>
		/// The defaults are string, current page, ID, no whole-text match and no regex. A stored
		/// value other than "page", "all" or "id" selects String, Current page or Name. Checking
		/// the radio buttons fires findType_CheckedChanged, and setting chkUseRegex fires its
		/// handler, which updates the dependent controls.
		/// </summary>
		private void LoadFindSettings()
		{
			string findWhat = "string";
			string findWhere = "current";
			string findMatch = "id";
			bool wholeWords = false;
			bool useRegex = false;
			SettingsKey key = m_editor.settings.currentUserRoot.OpenSubKey("Find");
			if (key != null)
			{
				findWhat = key.GetStringValue("FindWhat", findWhat);
				findWhere = key.GetStringValue("FindWhere", findWhere);
				findMatch = key.GetStringValue("Match", findMatch);
				wholeWords = key.GetIntValue("WholeWords", wholeWords ? 1 : 0) != 0;
				useRegex = key.GetIntValue("UseRegex", useRegex ? 1 : 0) != 0;
				key.Close();
			}

			if (findWhat == "page")
				rbPage.Checked = true;
			else
				rbString.Checked = true;

			if (findWhere == "all")
				rbSearchAll.Checked = true;
			else
				rbSearchCurrent.Checked = true;

			if (findMatch == "id")
				rbMatchID.Checked = true;
			else
				rbMatchName.Checked = true;

			chkUseRegex.Checked = useRegex;
			chkWholeText.Checked = wholeWords;
		}

		private void CloseFind()
		{
			leftSplitter.Panel2Collapsed = true;
			findToolStripMenuItem.Checked = false;
		}
		
		/// <summary>
		/// Writes the same keys and string values that LoadFindSettings reads.
		/// </summary>
		private void SaveFindSettings()
		{
			SettingsKey key = m_editor.settings.currentUserRoot.CreateSubKey("Find");
			key.SetValue("FindWhat", rbPage.Checked ? "page" : "string");
			key.SetValue("FindWhere", rbSearchAll.Checked ? "all" : "current");
			key.SetValue("Match", rbMatchID.Checked ? "id" : "name");
			key.SetValue("WholeWords", chkWholeText.Checked ? 1 : 0);
			key.SetValue("UseRegex", chkUseRegex.Checked ? 1 : 0);
			key.Close();
		}

		private void closablePanel1_Close(object sender, EventArgs e)
		{
			CloseFind();
		}

		private void stringPreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (stringPreviewToolStripMenuItem.Checked)
				ClosePreview();
			else
				ShowPreview();
		}

		private void ShowPreview()
		{
			rightSplitter.Panel2Collapsed = false;
			stringPreviewToolStripMenuItem.Checked = true;
		}

		private void ClosePreview()
		{
			rightSplitter.Panel2Collapsed = true;
			stringPreviewToolStripMenuItem.Checked = false;
		}

		private void browserPanel_Close(object sender, EventArgs e)
		{
			ClosePreview();
		}

		private void btnFindNext_Click(object sender, EventArgs e)
		{
			FindNext();
		}

		private void btnFindPrev_Click(object sender, EventArgs e)
		{
			FindPrevious();
		}

		/// <summary>
		/// The Look in scope is enabled only for string search, and the second Match option is
		/// labelled Text for strings and Name for pages.
		/// </summary>
		private void findType_CheckedChanged(object sender, EventArgs e)
		{
			rbSearchAll.Enabled = rbString.Checked;
			rbSearchCurrent.Enabled = rbString.Checked;
			rbMatchName.Text = rbString.Checked ? "Text" : "Name";
		}

		/// <summary>
		/// Whole-text matching is ignored while regex is on (see Match), so its box is disabled.
		/// </summary>
		private void chkUseRegex_CheckedChanged(object sender, EventArgs e)
		{
			chkWholeText.Enabled = !chkUseRegex.Checked;
		}

		private void findNextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FindNext();
		}

		private void findPreviousToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FindPrevious();
		}

		/// <summary>
		/// Ctrl+C and Ctrl+Insert copy; Ctrl+V and Shift+Insert paste; F3 and Shift+F3 find next or
		/// previous; Ctrl+F shows the find panel. The base handler still runs afterwards.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.F3)
				{
					FindNext();
					e.Handled = true;
				}
			}
			else if (e.Modifiers == Keys.Shift)
			{
				switch (e.KeyCode)
				{
					case Keys.Insert: PasteFromClipboard(); e.Handled = true; break;
					case Keys.F3: FindPrevious(); e.Handled = true; break;
				}
			}
			else if (e.Modifiers == Keys.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.F: ShowFind(); e.Handled = true; break;
					case Keys.C:
					case Keys.Insert: CopyToClipboard(); e.Handled = true; break;
					case Keys.V: PasteFromClipboard(); e.Handled = true; break;
				}
			}
			base.OnKeyDown(e);
		}

		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// Passes each key message through this control's own key processing, so the shortcuts in
		/// OnKeyDown see keys pressed in child controls.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m)
		{
			ProcessKeyMessage(ref m);
			return base.ProcessKeyPreview(ref m);
		}

		private void searchEdit_Enter(object sender, EventArgs e)
		{
			GALRALIX.UI.Field.SetFocus((Control)sender);
		}

		private void pageView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Modifiers == Keys.None)
			{
				if (e.KeyCode == Keys.Delete)
				{
					DeletePage();
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Insert)
				{
					NewPage();
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// New, Delete and Paste are disabled for read-only data. Paste also needs clipboard data
		/// of the type matching the focused list. If neither list has focus, Copy keeps its
		/// previous enabled state and Paste only needs non-empty clipboard data.
		/// </summary>
		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
			object data = m_editor.clipboard.GetObject();
			newToolStripMenuItem.Enabled = !dataSource.isReadOnly;
			deleteToolStripMenuItem.Enabled = !dataSource.isReadOnly;
			bool pasteOk = !dataSource.isReadOnly && data != null;
			if (stringView.Focused)
			{
				copyToolStripMenuItem.Enabled = selectedString != null;
				pasteOk &= data is OfflineString;
			}
			else if (pageView.Focused)
			{
				copyToolStripMenuItem.Enabled = selectedPage != null;
				pasteOk &= data is OfflinePage;
			}
			pasteToolStripMenuItem.Enabled = pasteOk;
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CopyToClipboard();
		}

		/// <summary>
		/// Stores copies detached from the model (OfflineString or OfflinePage) on the host
		/// clipboard, not the live objects.
		/// </summary>
		private void CopyToClipboard()
		{
			if (stringView.Focused)
			{
				if (selectedString == null)
					return;
				OfflineString os = new OfflineString(selectedString.value);
				m_editor.clipboard.SetObject(os);
			}
			else if (pageView.Focused)
			{
				if (selectedPage == null)
					return;
				OfflinePage op = new OfflinePage(selectedPage);
				m_editor.clipboard.SetObject(op);
			}
		}

		private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			PasteFromClipboard();
		}

		/// <summary>
		/// Pasting happens only when the focused list matches the clipboard object's type.
		/// Otherwise the call does nothing.
		/// </summary>
		private void PasteFromClipboard()
		{
			object data = m_editor.clipboard.GetObject();
			if (data == null)
				return;
			if (stringView.Focused && data is OfflineString)
				PasteString((OfflineString)data);
			else if (pageView.Focused && data is OfflinePage)
				PastePage((OfflinePage)data);
		}

		/// <summary>
		/// A new string is created in the selected page under the copied id, and its raw text is
		/// set to the copied text. Errors from creation are shown as a message.
		/// </summary>
		private void PasteString(OfflineString os)
		{
			if (selectedPage == null)
				return;
			try
			{
				String str = selectedPage.CreateString(os.id);
				str.rawText = os.text;
				MyString myStr = new MyString(str);
				stringView.Items.Add(myStr);
				FocusString(myStr);
				m_editor.dirty = true;
				UpdateStatusBar();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The page's fields are copied in. Its strings are added only if the user answers Yes. The
		/// new page is added to the list and selected, which loads its strings into the string
		/// view.
		/// </summary>
		private void PastePage(OfflinePage op)
		{
			try
			{
				bool fullPaste = MessageBox.Show(this,
					"You are about to paste a page.\n\n"+
					"Do you want to paste all the page strings as well?\n\n"+
					"Press Yes to paste the page and all its strings.\n"+
					"Press No to paste just the empty page.",
					m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
				Page page = dataSource.CreatePage(op.id);
				page.name = op.name;
				page.description = op.description;
				page.voice = op.voice;
				if (fullPaste)
				{
					foreach (OfflineString oldstr in op)
					{
						String str = page.CreateString(oldstr.id);
						str.rawText = oldstr.text;
					}
				}
				pageView.Items.Add(page);
				FocusPage(page);
				m_editor.dirty = true;
				UpdateStatusBar();
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Snapshot of a string for the clipboard: its id and the text returned by the page's
		/// TranslateString for its raw text.
		/// </summary>
		class OfflineString
		{
			public int id;
			public string text;
			public OfflineString() { }
			public OfflineString(String str)
			{
				this.id = str.id;
				this.text = str.page.TranslateString(str.rawText, false);
			}
		}

		/// <summary>
		/// Snapshot of a page's id, name, description and voice flag, plus one OfflineString per
		/// string in page order.
		/// </summary>
		class OfflinePage : List<OfflineString>
		{
			public int id;
			public string name;
			public string description;
			public bool voice;
			public OfflinePage() { }
			public OfflinePage(Page page)
			{
				this.id = page.id;
				this.name = page.name;
				this.description = page.description;
				this.voice = page.voice;
				foreach (String str in page)
					Add(new OfflineString(str));
			}
		}

		/// <summary>
		/// Wraps a model String for the string list and caches its tag-free text. The cache is
		/// filled on first use and must be cleared with ClearStrippedText after the text changes.
		/// </summary>
		class MyString
		{
			public String value;
			private string m_strippedText;
			
			public string strippedText{
				get
				{
					if (m_strippedText == null)
						m_strippedText = StripTags(value.text);
					return m_strippedText;
				}
			}

			public void ClearStrippedText()
			{
				m_strippedText = null;
			}

			public MyString(String s)
			{
				value = s;
			}

			/// <summary>
			/// Removes every bracketed run, so "[b]S[/b]tring" becomes "String".
			/// </summary>
			private string StripTags(string text)
			{
				Regex re = new Regex(@"\[[^\]]*\]");
				return re.Replace(value.text, string.Empty);
			}
		}

		private void AssignIcons()
		{
			Size iconSize = new Size(16, 16);
			newToolStripMenuItem.Image = Resources.NewDocument.ToImage(iconSize);
			copyToolStripMenuItem.Image = Resources.Copy.ToImage(iconSize);
			pasteToolStripMenuItem.Image = Resources.Paste.ToImage(iconSize);
			findNextToolStripMenuItem.Image = Resources.Find.ToImage(iconSize);
			deleteToolStripMenuItem.Image = Resources.Delete.ToImage(iconSize);
			newTextResourceFileToolStripMenuItem.Image = Properties.Resources.Icon.ToBitmap();
		}

		/// <summary>
		/// Adds the plural s unless the count is exactly 1, giving "0 pages", "1 page" or "3
		/// strings".
		/// </summary>
		private void UpdateStatusBar()
		{
			numPagesToolStripStatusLabel.Text = string.Format("{0} page", pageView.Items.Count) + (pageView.Items.Count == 1 ? "" : "s");
			numStringsToolStripStatusLabel.Text = string.Format("{0} string", stringView.Items.Count) + (stringView.Items.Count == 1 ? "" : "s");
		}

		private void newTextResourceFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			CreateNewFile();
		}

		/// <summary>
		/// After the dialog is confirmed, the host opens the chosen file with this plugin's id.
		/// </summary>
		private void CreateNewFile()
		{
			NewFileDialog dlg = new NewFileDialog(m_editor);
			if (dlg.ShowDialog(this) != DialogResult.OK)
				return;
			m_editor.OpenFile(dlg.fileName, m_editor.plugin.pluginID);
		}

	}
}
