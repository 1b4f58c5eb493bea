using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using GALRALIX.UI;
using GALRALIX.X3E.TFileEditor.Ships;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.UI;
using GALRALIX.X3E.TFileEditor.Properties;

namespace GALRALIX.X3E.TFileEditor {
	internal partial class MainWindow {
		private SortableListView objectView;
		private SplitContainer mainSplitter;
		private SplitContainer leftSplitter;
		private ColumnHeader columnHeader1;
		private ToolStripMenuItem groupByToolStripMenuItem;
		private Label lblCaption;
		private Panel panel1;
		private ColumnHeader columnHeader2;
		private ToolStripMenuItem newToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private RadioButton rbShowName;
		private RadioButton rbShowID;
		private CloseablePanel findBox;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private MenuStrip mainMenu;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem findToolStripMenuItem;
		private Panel panel2;
		private StatusStrip statusBar;
		private ToolStripStatusLabel countToolStripStatusLabel;
		private ContextMenuStrip leftContextMenu;
		private ToolStripMenuItem pasteToEndToolStripMenuItem;

		private System.ComponentModel.IContainer components = null;

		#region View instance plugins
		private class PluginAmbient : ITFileViewHost {
			private MainWindow m_window;
			private SettingsKey m_key;
			private ITFileFilter m_filter;

			public PluginAmbient(MainWindow wnd, ITFileViewInstance instance) {
				m_window = wnd;
				m_key = m_window.m_editor.settings.currentUserRoot.CreateSubKey(instance.GetType().Name);
			}

			SettingsKey ITFileViewHost.pluginKey {
				get { return m_key; }
			}

			IX3Editor ITFileViewHost.editor {
				get { return m_window.m_editor; }
			}

			int ITFileViewHost.fileVersion {
				get { return m_window.m_objects.version; }
			}

			MenuStrip ITFileViewHost.mainMenu {
				get { return m_window.mainMenu; }
			}

			void ITFileViewHost.ObjectChanged() {
				m_window.ObjectChanged();
			}

			bool ITFileViewHost.dirty {
				get { return m_window.m_editor.dirty; }
				set { m_window.m_editor.dirty = value; }
			}

			string ITFileViewHost.fileStartingComment {
				get {
					return string.Format("// Created with {0} ({1})\r\n// Plugin {2} ({3})", 
						m_window.m_editor.editor.pluginName, m_window.m_editor.editor.pluginVersion, 
						m_window.m_editor.plugin.pluginName, m_window.m_editor.plugin.pluginVersion);
				}
			}

			void ITFileViewHost.CheckUniqueID(TObject obj, string id) {
				foreach (TObject compObj in m_window.m_objects) {
					if (!object.ReferenceEquals(compObj, obj) && string.Compare(compObj.id, id, true) == 0) {
						throw new ApplicationException(string.Format("ID '{0}' is already used by object '{1}'.", id, compObj.safeName));
					}
				}
			}

			void ITFileViewHost.RegisterFilter(ITFileFilter filter) {
				if (m_filter != null) {
					throw new InvalidOperationException("Another filter already registered.");
				}
				
				Type controlType = typeof(Control);
				if (!controlType.IsAssignableFrom(filter.GetType())) {
					throw new ArgumentException(string.Format("{0} must be derived from {1}.", filter.GetType().FullName, controlType.FullName));
				}
				
				m_filter = filter;
				m_window.SetFilter((Control)(object)m_filter);
			}

			void ITFileViewHost.FilterChanged() {
				m_window.FilterChanged();
			}
		}

		private class Comparer : SortableListView.IComparer {
			private SortOrder m_way;
			private int m_index;

			void SortableListView.IComparer.SetSortingRules(int index, SortOrder way) {
				m_way = way;
				m_index = index;
			}

			int System.Collections.IComparer.Compare(object x, object y) {
				int result;
				ListViewItem xItem = (ListViewItem)x;
				ListViewItem yItem = (ListViewItem)y;

				if (m_index == 0) {
					result = ((TObject)xItem.Tag).index - ((TObject)yItem.Tag).index;
				} else if (xItem.SubItems.Count > 1 && yItem.SubItems.Count > 1) {
					result = xItem.SubItems[1].Text.CompareTo(yItem.SubItems[1].Text);
				} else {
					result = 1;
				}

				if (m_way == SortOrder.Descending) {
					result *= -1;
				}
				return result;
			}
		}

		#endregion

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainSplitter = new System.Windows.Forms.SplitContainer();
			this.leftSplitter = new System.Windows.Forms.SplitContainer();
			this.rbShowName = new System.Windows.Forms.RadioButton();
			this.rbShowID = new System.Windows.Forms.RadioButton();
			this.objectView = new GALRALIX.UI.SortableListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.leftContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToEndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.groupByToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findBox = new GALRALIX.X3E.UI.CloseablePanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblCaption = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MenuStrip();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusBar = new System.Windows.Forms.StatusStrip();
			this.countToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.mainSplitter.Panel1.SuspendLayout();
			this.mainSplitter.Panel2.SuspendLayout();
			this.mainSplitter.SuspendLayout();
			this.leftSplitter.Panel1.SuspendLayout();
			this.leftSplitter.Panel2.SuspendLayout();
			this.leftSplitter.SuspendLayout();
			this.leftContextMenu.SuspendLayout();
			this.panel2.SuspendLayout();
			this.mainMenu.SuspendLayout();
			this.statusBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainSplitter
			// 
			this.mainSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.mainSplitter.Location = new System.Drawing.Point(0, 24);
			this.mainSplitter.Name = "mainSplitter";
			// 
			// mainSplitter.Panel1
			// 
			this.mainSplitter.Panel1.Controls.Add(this.leftSplitter);
			this.mainSplitter.Panel1.Resize += new System.EventHandler(this.splitContainer_Panel1_Resize);
			// 
			// mainSplitter.Panel2
			// 
			this.mainSplitter.Panel2.Controls.Add(this.panel1);
			this.mainSplitter.Panel2.Controls.Add(this.panel2);
			this.mainSplitter.Size = new System.Drawing.Size(578, 403);
			this.mainSplitter.SplitterDistance = 221;
			this.mainSplitter.TabIndex = 0;
			this.mainSplitter.TabStop = false;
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
			this.leftSplitter.Panel1.Controls.Add(this.rbShowName);
			this.leftSplitter.Panel1.Controls.Add(this.rbShowID);
			this.leftSplitter.Panel1.Controls.Add(this.objectView);
			// 
			// leftSplitter.Panel2
			// 
			this.leftSplitter.Panel2.Controls.Add(this.findBox);
			this.leftSplitter.Size = new System.Drawing.Size(221, 403);
			this.leftSplitter.SplitterDistance = 301;
			this.leftSplitter.TabIndex = 0;
			this.leftSplitter.TabStop = false;
			// 
			// rbShowName
			// 
			this.rbShowName.AutoSize = true;
			this.rbShowName.Checked = true;
			this.rbShowName.Location = new System.Drawing.Point(93, 8);
			this.rbShowName.Name = "rbShowName";
			this.rbShowName.Size = new System.Drawing.Size(53, 17);
			this.rbShowName.TabIndex = 2;
			this.rbShowName.TabStop = true;
			this.rbShowName.Text = "Name";
			this.rbShowName.UseVisualStyleBackColor = true;
			this.rbShowName.CheckedChanged += new System.EventHandler(this.Filter_Clicked);
			// 
			// rbShowID
			// 
			this.rbShowID.AutoSize = true;
			this.rbShowID.Location = new System.Drawing.Point(20, 8);
			this.rbShowID.Name = "rbShowID";
			this.rbShowID.Size = new System.Drawing.Size(36, 17);
			this.rbShowID.TabIndex = 1;
			this.rbShowID.Text = "ID";
			this.rbShowID.UseVisualStyleBackColor = true;
			this.rbShowID.CheckedChanged += new System.EventHandler(this.Filter_Clicked);
			// 
			// objectView
			// 
			this.objectView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.objectView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.objectView.ContextMenuStrip = this.leftContextMenu;
			this.objectView.FullRowSelect = true;
			this.objectView.HideSelection = false;
			this.objectView.Location = new System.Drawing.Point(0, 31);
			this.objectView.Margin = new System.Windows.Forms.Padding(3, 20, 3, 3);
			this.objectView.MultiSelect = false;
			this.objectView.Name = "objectView";
			this.objectView.Size = new System.Drawing.Size(221, 267);
			this.objectView.TabIndex = 0;
			this.objectView.UseCompatibleStateImageBehavior = false;
			this.objectView.View = System.Windows.Forms.View.Details;
			this.objectView.Resize += new System.EventHandler(this.objectView_Resize);
			this.objectView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.objectView_ItemSelectionChanged);
			this.objectView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.objectView_KeyDown);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "";
			this.columnHeader1.Width = 35;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "";
			this.columnHeader2.Width = 121;
			// 
			// leftContextMenu
			// 
			this.leftContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.toolStripMenuItem1,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.pasteToEndToolStripMenuItem,
            this.toolStripMenuItem2,
            this.deleteToolStripMenuItem,
            this.toolStripMenuItem3,
            this.groupByToolStripMenuItem});
			this.leftContextMenu.Name = "leftContextMenu";
			this.leftContextMenu.Size = new System.Drawing.Size(151, 154);
			this.leftContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.leftContextMenu_Opening);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			this.newToolStripMenuItem.ShortcutKeyDisplayString = "Ins";
			this.newToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.newToolStripMenuItem.Text = "New";
			this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(147, 6);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.pasteToolStripMenuItem.Text = "Paste";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// pasteToEndToolStripMenuItem
			// 
			this.pasteToEndToolStripMenuItem.Name = "pasteToEndToolStripMenuItem";
			this.pasteToEndToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.pasteToEndToolStripMenuItem.Text = "Paste to End";
			this.pasteToEndToolStripMenuItem.Click += new EventHandler(pasteToEndToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(147, 6);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.ShortcutKeyDisplayString = "Del";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.deleteToolStripMenuItem.Text = "Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(147, 6);
			// 
			// groupByToolStripMenuItem
			// 
			this.groupByToolStripMenuItem.Name = "groupByToolStripMenuItem";
			this.groupByToolStripMenuItem.Size = new System.Drawing.Size(150, 22);
			this.groupByToolStripMenuItem.Text = "Group by";
			// 
			// findBox
			// 
			this.findBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.findBox.Location = new System.Drawing.Point(0, 0);
			this.findBox.Margin = new System.Windows.Forms.Padding(6);
			this.findBox.Name = "findBox";
			this.findBox.Size = new System.Drawing.Size(221, 98);
			this.findBox.TabIndex = 0;
			this.findBox.Text = "Find";
			this.findBox.Close += new System.EventHandler(this.findBox_Close);
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 31);
			this.panel1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(353, 372);
			this.panel1.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblCaption);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(353, 31);
			this.panel2.TabIndex = 2;
			// 
			// lblCaption
			// 
			this.lblCaption.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblCaption.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.lblCaption.Location = new System.Drawing.Point(0, 0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(353, 31);
			this.lblCaption.TabIndex = 1;
			this.lblCaption.Text = "label1";
			this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// mainMenu
			// 
			this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem});
			this.mainMenu.Location = new System.Drawing.Point(0, 0);
			this.mainMenu.Name = "mainMenu";
			this.mainMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.mainMenu.Size = new System.Drawing.Size(578, 24);
			this.mainMenu.TabIndex = 2;
			this.mainMenu.Text = "menuStrip1";
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findToolStripMenuItem});
			this.editToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			// 
			// findToolStripMenuItem
			// 
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			this.findToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.findToolStripMenuItem.Text = "Find";
			this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
			// 
			// statusBar
			// 
			this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.countToolStripStatusLabel});
			this.statusBar.Location = new System.Drawing.Point(0, 427);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(578, 22);
			this.statusBar.TabIndex = 3;
			this.statusBar.Text = "statusStrip1";
			// 
			// countToolStripStatusLabel
			// 
			this.countToolStripStatusLabel.Name = "countToolStripStatusLabel";
			this.countToolStripStatusLabel.Size = new System.Drawing.Size(73, 17);
			this.countToolStripStatusLabel.Text = "[num objects]";
			// 
			// MainWindow
			// 
			this.Controls.Add(this.mainSplitter);
			this.Controls.Add(this.mainMenu);
			this.Controls.Add(this.statusBar);
			this.Name = "MainWindow";
			this.Size = new System.Drawing.Size(578, 449);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainWindow_KeyDown);
			this.mainSplitter.Panel1.ResumeLayout(false);
			this.mainSplitter.Panel2.ResumeLayout(false);
			this.mainSplitter.ResumeLayout(false);
			this.leftSplitter.Panel1.ResumeLayout(false);
			this.leftSplitter.Panel1.PerformLayout();
			this.leftSplitter.Panel2.ResumeLayout(false);
			this.leftSplitter.ResumeLayout(false);
			this.leftContextMenu.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.mainMenu.ResumeLayout(false);
			this.mainMenu.PerformLayout();
			this.statusBar.ResumeLayout(false);
			this.statusBar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
