/*
 * Provides a find dialog that searches an Hfs tree for files by name pattern and lists the matches
 * with their directory paths. Use the settings-taking constructor before showing the dialog,
 * because OnShown, OnClosed and Find read the settings and filesystem fields it fills. OnShown
 * restores the recursive flag and last name from a "Find" settings subkey, and OnClosed writes
 * them back. Activating a result, pressing Space or choosing the Focus menu raises FileFocused
 * with the selected node for the owner to handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.X3E;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
    /// <summary>
    /// Utility dialog to find files
    /// </summary>
    internal class FindWindow : Form
    {
        public delegate void FocusFileHandler(object sender, HfsNode file);
        public event FocusFileHandler FileFocused;

        private Hfs m_fs;
        private GALRALIX.X3E.Settings m_settings;

        private System.ComponentModel.IContainer components;
        private TextBox nameEdit;
        private Button btnFind;
        private Label label1;
        private GALRALIX.UI.ObjectListView fileView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Label label2;
        private TextBox dirEdit;
        private CheckBox chkRecursive;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem focusToolStripMenuItem;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;

        public FindWindow()
            : base()
        {
            InitializeComponent();

            fileView.traits = new FileTraits();
            this.Icon = GALRALIX.Drawing.ImageExtractor.LoadIcon(System.Reflection.Assembly.GetExecutingAssembly().Location, 0, false);
        }

        public FindWindow(GALRALIX.X3E.Settings settings, Hfs fs, HfsDirectory initialDir)
            : this()
        {
            m_fs = fs;
            m_settings = settings;

            dirEdit.Text = initialDir.GetFullPath(true);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            SettingsKey k = m_settings.currentUserRoot.CreateSubKey("Find");
            k.SetValue("Recursive", this.chkRecursive.Checked);
            k.SetValue("LastName", this.nameEdit.Text);
            k.Close();
        }
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Centers the dialog over its owner, so an owner must be set before the handle is
            // created. A 600-wide owner and the 535-wide dialog give an x offset of 32.
            System.Drawing.Point selfLoc = this.Owner.Location;
            selfLoc.Offset((this.Owner.Width - this.Width) / 2, (this.Owner.Height - this.Height) / 2);
            this.Location = selfLoc;
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            bool recursive = true;
            string lastName = "";

            SettingsKey k = m_settings.currentUserRoot.OpenSubKey("Find");
            if (k != null)
            {
                // The flag is read back as an integer, with nonzero meaning checked. It defaults
                // to checked when no "Find" subkey exists.
                recursive = (k.GetIntValue("Recursive", recursive ? 1 : 0) != 0);
                lastName = k.GetStringValue("LastName", lastName);
                k.Close();
            }

            this.chkRecursive.Checked = recursive;
            this.nameEdit.Text = lastName;
            // Loading an empty list sets the status text to "No found items" before any search
            // runs.
            this.Show(new List<HfsNode>());
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            Find();
        }
        private void Find()
        {
            Find(this.nameEdit.Text, this.chkRecursive.Checked);
        }
        private void Find(string name, bool recursive)
        {
            // An empty directory box searches from the filesystem root. A path that isn't found,
            // or that names a file, gives null and the warning below.
            HfsDirectory searchDir = string.IsNullOrEmpty(this.dirEdit.Text) ? m_fs : m_fs.FindFirst(this.dirEdit.Text) as HfsDirectory;

            if (searchDir == null)
            {
                MessageBox.Show(this, "Invalid starting directory.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (name.Contains("/") || name.Contains("\\"))
            {
                MessageBox.Show(this, "Name contains invalid characters.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A plain name is matched as a substring by wrapping it in wildcards, so "bod" becomes
            // "*bod*" and an empty name becomes "**".
            if (!name.Contains("*") && !name.Contains("?"))
            {
                name = string.Format("*{0}*", name);
            }

            IEnumerable<HfsNode> results = searchDir.Find(name, HfsFindOption.ExcludeDirs, recursive);
            this.Show(results);
        }
        private void Show(IEnumerable<HfsNode> nodes)
        {
            this.fileView.Load(nodes);

            string str;
            // The status reads "1 found item" for one match, or "3 found items" for three.
            if (this.fileView.Items.Count == 0)
                str = "No found items";
            else
                str = string.Format("{0} found item{1}", this.fileView.Items.Count, this.fileView.Items.Count > 1 ? "s" : null);

            this.statusStrip1.Items[0].Text = str;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // KeyPreview lets the form see keys before the focused control. Return therefore
            // searches and Escape closes from any field, but only with no modifier held.
            if (e.Modifiers == Keys.None)
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        Find();
                        break;
                    case Keys.Escape:
                        Close();
                        break;
                }
            }
        }

        void fileView_Resize(object sender, EventArgs e)
        {
            // The path column takes the remaining width less 25 pixels. At the designer width of
            // 508, with a 166-pixel name column, it becomes 317.
            this.fileView.Columns[1].Width = this.fileView.Width - this.fileView.Columns[0].Width - 25;
        }
        void fileView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.None)
            {
                switch (e.KeyCode)
                {
                    case Keys.Space:
                        FocusFile();
                        break;
                }
            }
        }

        private void FocusFile()
        {
            // MultiSelect is off, so the first selected item is the only one. With no selection or
            // no subscriber, nothing happens.
            if (this.fileView.SelectedItems.Count == 0)
                return;

            if (FileFocused != null)
            {
                FileFocused.Invoke(this, (HfsNode)this.fileView.SelectedItems[0].Tag);
            }
        }
        private void focusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FocusFile();
        }
        private void fileView_ItemActivate(object sender, EventArgs e)
        {
            FocusFile();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.nameEdit = new TextBox();
            this.btnFind = new Button();
            this.label1 = new Label();
            this.fileView = new GALRALIX.UI.ObjectListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.focusToolStripMenuItem = new ToolStripMenuItem();
            this.label2 = new Label();
            this.dirEdit = new TextBox();
            this.chkRecursive = new CheckBox();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabel1 = new ToolStripStatusLabel();
            this.contextMenuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameEdit
            // 
            this.nameEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.nameEdit.Location = new System.Drawing.Point(72, 12);
            this.nameEdit.Name = "nameEdit";
            this.nameEdit.Size = new System.Drawing.Size(370, 20);
            this.nameEdit.TabIndex = 0;
            // 
            // btnFind
            // 
            this.btnFind.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnFind.Location = new System.Drawing.Point(448, 10);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 23);
            this.btnFind.TabIndex = 1;
            this.btnFind.Text = "Find";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new EventHandler(this.btnFind_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Named";
            // 
            // fileView
            // 
            this.fileView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.fileView.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.fileView.ContextMenuStrip = this.contextMenuStrip1;
            this.fileView.FullRowSelect = true;
            this.fileView.Location = new System.Drawing.Point(15, 96);
            this.fileView.MultiSelect = false;
            this.fileView.Name = "fileView";
            this.fileView.Size = new System.Drawing.Size(508, 217);
            this.fileView.TabIndex = 4;
            this.fileView.Text = "Named";
            this.fileView.UseCompatibleStateImageBehavior = false;
            this.fileView.View = View.Details;
            this.fileView.ItemActivate += new EventHandler(this.fileView_ItemActivate);
            this.fileView.Resize += new EventHandler(this.fileView_Resize);
            this.fileView.KeyDown += new KeyEventHandler(this.fileView_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 166;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Path";
            this.columnHeader2.Width = 306;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.focusToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(114, 26);
            // 
            // focusToolStripMenuItem
            // 
            this.focusToolStripMenuItem.Name = "focusToolStripMenuItem";
            this.focusToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.focusToolStripMenuItem.Text = "Focus";
            this.focusToolStripMenuItem.Click += new EventHandler(this.focusToolStripMenuItem_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Look in";
            // 
            // dirEdit
            // 
            this.dirEdit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.dirEdit.Location = new System.Drawing.Point(72, 38);
            this.dirEdit.Name = "dirEdit";
            this.dirEdit.Size = new System.Drawing.Size(370, 20);
            this.dirEdit.TabIndex = 2;
            // 
            // chkRecursive
            // 
            this.chkRecursive.AutoSize = true;
            this.chkRecursive.Location = new System.Drawing.Point(72, 64);
            this.chkRecursive.Name = "chkRecursive";
            this.chkRecursive.Size = new System.Drawing.Size(128, 17);
            this.chkRecursive.TabIndex = 3;
            this.chkRecursive.Text = "Search subdirectories";
            this.chkRecursive.UseVisualStyleBackColor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripStatusLabel1 });
            this.statusStrip1.Location = new System.Drawing.Point(0, 316);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(535, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(51, 17);
            this.toolStripStatusLabel1.Text = "file count";
            // 
            // FindWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(535, 338);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.chkRecursive);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dirEdit);
            this.Controls.Add(this.fileView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.nameEdit);
            this.KeyPreview = true;
            this.Name = "FindWindow";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Find";
            this.contextMenuStrip1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private class FileTraits : GALRALIX.UI.ObjectListViewTraits<HfsNode>
        {
            public override void UpdateListItem(ListViewItem item, HfsNode o)
            {
                // Clearing first stops a reused item from keeping an earlier path. Nodes directly
                // under the root then get no path subitem, which leaves the Path column blank.
                item.SubItems.Clear();
                item.Text = o.name;

                if(o.parent != o.root)
                    item.SubItems.Add(o.parent.GetFullPath(true));
            }
        }
    }
}
