using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using wyDay.Controls;

using GALRALIX.X2Core.X2FD;
using GALRALIX.Data;
using GALRALIX.Drawing;
using GALRALIX.Text;
using GALRALIX.UI;
using GALRALIX.X2Core.HFS;

using GALRALIX.Properties;

using Path = System.IO.Path;
using Exception = System.Exception;

namespace GALRALIX.X3E
{
	class CatFileDialog : Form
	{
		private System.ComponentModel.IContainer components;
		private Button btnCancel;
		private GALRALIX.UI.ObjectListView fileView;
		private System.Windows.Forms.Label lblOpenSave;
		private GALRALIX.UI.BetterComboBoxLite cmbDirStructure;
		private System.Windows.Forms.ComboBox cmbFileName;
		private System.Windows.Forms.ComboBox cmbFilter;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblType;
		private ToolStrip toolStrip1;
		private ToolStripButton upToolStripDropDownButton;
		private ToolStripButton btnCloseDialog;
		private ToolStripDropDownButton toolStripDropDownButton1;
		private System.Windows.Forms.ToolStripMenuItem menuItemIcons;
		private System.Windows.Forms.ToolStripMenuItem menuItemList;
		private SplitButton btnOK;
		private ContextMenuStrip openDropdownMenu;
		private ToolStripMenuItem openFileToolStripMenuItem;
		private ToolStripMenuItem openCatalogInCatManagerToolStripMenuItem;
		private ToolStripButton newDirToolStripDropDownButton;

		Hfs m_fs;
		/// <summary>
		/// Directories from the root (index 0) down to the current one; ShowCore, Navigate, MoveUp
		/// and the breadcrumb combo push or trim it.
		/// </summary>
		List<HfsDirectory> m_dirStack = new List<HfsDirectory>(20);

		ImageList m_imageList;
		string m_filter;
		/// <summary>
		/// Set while ShowDirectory selects the last breadcrumb, so the resulting
		/// SelectedIndexChanged does not refill the view again.
		/// </summary>
		bool m_loadingDirCombo;
		Mode m_mode;
		FileTraits m_traits;
		/// <summary>
		/// Patterns kept at the same indexes as the cmbFilter items, so a combo index can be used
		/// directly as a list index.
		/// </summary>
		List<string> m_filterExtensions = new List<string>();
		bool m_isVFS;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The image list was built by the constructor and does not belong to components,
				// so it is freed here separately.
				if (m_imageList != null)
					m_imageList.Dispose();

				m_imageList = null;
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatFileDialog));
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblOpenSave = new System.Windows.Forms.Label();
			this.cmbFileName = new System.Windows.Forms.ComboBox();
			this.cmbFilter = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.upToolStripDropDownButton = new System.Windows.Forms.ToolStripButton();
			this.newDirToolStripDropDownButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.menuItemIcons = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemList = new System.Windows.Forms.ToolStripMenuItem();
			this.btnCloseDialog = new System.Windows.Forms.ToolStripButton();
			this.openDropdownMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openCatalogInCatManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btnOK = new wyDay.Controls.SplitButton();
			this.cmbDirStructure = new GALRALIX.UI.BetterComboBoxLite();
			this.fileView = new GALRALIX.UI.ObjectListView();
			this.toolStrip1.SuspendLayout();
			this.openDropdownMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(430, 300);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblOpenSave
			// 
			this.lblOpenSave.AutoSize = true;
			this.lblOpenSave.Location = new System.Drawing.Point(9, 9);
			this.lblOpenSave.Name = "lblOpenSave";
			this.lblOpenSave.Size = new System.Drawing.Size(58, 13);
			this.lblOpenSave.TabIndex = 5;
			this.lblOpenSave.Text = "OpenSave";
			// 
			// cmbFileName
			// 
			this.cmbFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbFileName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.cmbFileName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.cmbFileName.FormattingEnabled = true;
			this.cmbFileName.Location = new System.Drawing.Point(138, 273);
			this.cmbFileName.Name = "cmbFileName";
			this.cmbFileName.Size = new System.Drawing.Size(255, 21);
			this.cmbFileName.TabIndex = 0;
			this.cmbFileName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbFileName_KeyDown);
			// 
			// cmbFilter
			// 
			this.cmbFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFilter.FormattingEnabled = true;
			this.cmbFilter.Location = new System.Drawing.Point(138, 302);
			this.cmbFilter.Name = "cmbFilter";
			this.cmbFilter.Size = new System.Drawing.Size(255, 21);
			this.cmbFilter.TabIndex = 1;
			this.cmbFilter.SelectedIndexChanged += new System.EventHandler(this.cmbFilter_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(47, 276);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(55, 13);
			this.label1.TabIndex = 9;
			this.label1.Text = "File name:";
			// 
			// lblType
			// 
			this.lblType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblType.AutoSize = true;
			this.lblType.Location = new System.Drawing.Point(47, 305);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(72, 13);
			this.lblType.TabIndex = 10;
			this.lblType.Text = "Save as type:";
			// 
			// toolStrip1
			// 
			this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.upToolStripDropDownButton,
            this.newDirToolStripDropDownButton,
            this.toolStripDropDownButton1,
            this.btnCloseDialog});
			this.toolStrip1.Location = new System.Drawing.Point(312, 6);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip1.Size = new System.Drawing.Size(201, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// upToolStripDropDownButton
			// 
			this.upToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.upToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("upToolStripDropDownButton.Image")));
			this.upToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.upToolStripDropDownButton.Name = "upToolStripDropDownButton";
			this.upToolStripDropDownButton.Size = new System.Drawing.Size(23, 22);
			this.upToolStripDropDownButton.Text = "toolStripButton1";
			this.upToolStripDropDownButton.ToolTipText = "Up one level";
			this.upToolStripDropDownButton.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// newDirToolStripDropDownButton
			// 
			this.newDirToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.newDirToolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("newDirToolStripDropDownButton.Image")));
			this.newDirToolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.newDirToolStripDropDownButton.Name = "newDirToolStripDropDownButton";
			this.newDirToolStripDropDownButton.Size = new System.Drawing.Size(23, 22);
			this.newDirToolStripDropDownButton.Text = "toolStripButton1";
			this.newDirToolStripDropDownButton.ToolTipText = "Create new folder";
			this.newDirToolStripDropDownButton.Click += new System.EventHandler(this.newDirToolStripDropDownButton_Click);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemIcons,
            this.menuItemList});
			this.toolStripDropDownButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton1.Image")));
			this.toolStripDropDownButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.Size = new System.Drawing.Size(29, 22);
            this.toolStripDropDownButton1.Text = "toolStripDropDownButton1";
			// 
			// menuItemIcons
			// 
			this.menuItemIcons.Name = "menuItemIcons";
			this.menuItemIcons.Size = new System.Drawing.Size(111, 22);
			this.menuItemIcons.Text = "Icons";
			this.menuItemIcons.Click += new System.EventHandler(this.menuItemIcons_Click);
			// 
			// menuItemList
			// 
			this.menuItemList.Name = "menuItemList";
			this.menuItemList.Size = new System.Drawing.Size(111, 22);
			this.menuItemList.Text = "List";
			this.menuItemList.Click += new System.EventHandler(this.menuItemList_Click);
			// 
			// btnCloseDialog
			// 
			this.btnCloseDialog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.btnCloseDialog.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnCloseDialog.Name = "btnCloseDialog";
			this.btnCloseDialog.Size = new System.Drawing.Size(123, 22);
			this.btnCloseDialog.Text = "Switch to system dialog";
			this.btnCloseDialog.Click += new System.EventHandler(this.btnCloseDialog_Click);
			// 
			// openDropdownMenu
			// 
			this.openDropdownMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileToolStripMenuItem,
            this.openCatalogInCatManagerToolStripMenuItem});
			this.openDropdownMenu.Name = "contextMenuStrip1";
			this.openDropdownMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.openDropdownMenu.ShowImageMargin = false;
			this.openDropdownMenu.Size = new System.Drawing.Size(206, 48);
			// 
			// openFileToolStripMenuItem
			// 
			this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
			this.openFileToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
			this.openFileToolStripMenuItem.Text = "Open file";
			this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
			// 
			// openCatalogInCatManagerToolStripMenuItem
			// 
			this.openCatalogInCatManagerToolStripMenuItem.Name = "openCatalogInCatManagerToolStripMenuItem";
			this.openCatalogInCatManagerToolStripMenuItem.Size = new System.Drawing.Size(205, 22);
			this.openCatalogInCatManagerToolStripMenuItem.Text = "Open catalog in [CatManager]";
			this.openCatalogInCatManagerToolStripMenuItem.Click += new System.EventHandler(this.openCatalogInCatManagerToolStripMenuItem_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.AutoSize = true;
			this.btnOK.Location = new System.Drawing.Point(430, 271);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "Open/Save";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cmbDirStructure
			// 
			this.cmbDirStructure.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cmbDirStructure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDirStructure.FormattingEnabled = true;
			this.cmbDirStructure.Location = new System.Drawing.Point(73, 6);
			this.cmbDirStructure.Name = "cmbDirStructure";
			this.cmbDirStructure.Size = new System.Drawing.Size(236, 21);
			this.cmbDirStructure.TabIndex = 4;
			this.cmbDirStructure.SelectedIndexChanged += new System.EventHandler(this.cmbDirStructure_SelectedIndexChanged);
			// 
			// fileView
			// 
			this.fileView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fileView.HideSelection = false;
			this.fileView.LabelEdit = true;
			this.fileView.Location = new System.Drawing.Point(9, 35);
			this.fileView.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.fileView.Name = "fileView";
			this.fileView.Size = new System.Drawing.Size(496, 228);
			this.fileView.TabIndex = 5;
			this.fileView.UseCompatibleStateImageBehavior = false;
			this.fileView.View = System.Windows.Forms.View.List;
			this.fileView.ItemActivate += new System.EventHandler(this.fileView_ItemActivate);
			this.fileView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.fileView_AfterLabelEdit);
			this.fileView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.fileView_ItemSelectionChanged);
			this.fileView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fileView_KeyDown);
			// 
			// CatFileDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(514, 334);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbFilter);
			this.Controls.Add(this.cmbFileName);
			this.Controls.Add(this.cmbDirStructure);
			this.Controls.Add(this.lblOpenSave);
			this.Controls.Add(this.fileView);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(522, 361);
			this.Name = "CatFileDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CatFileDialog";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.openDropdownMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public string FileName { get; set; }
		public string filter
		{
			get { return m_filter; }
			// Assigning a filter appends its entries to the filter combo and the pattern list;
			// earlier entries are not cleared.
			set
			{
				m_filter = value;
				ParseFilter(m_filter);
			}
		}

		/// <summary>
		/// One-based view of the combo selection. With 3 items, setting 5 gives Math.Min(4, 2) = 2,
		/// the last item, and setting 0 gives -1, which clears the selection.
		/// </summary>
		public int filterIndex
		{
			get { return cmbFilter.SelectedIndex + 1; }
			set
			{
				int index = (value < 1) ? -1 : (value - 1);
				cmbFilter.SelectedIndex = Math.Min(index, cmbFilter.Items.Count - 1);
			}
		}

		public CatFileDialog()
		{
			InitializeComponent();

			m_traits = new FileTraits();
			fileView.traits = m_traits;
			fileView.filter = m_traits;

			// Holds 0 = file, 1 = folder, 2 = catalog. Only the breadcrumb combo uses this list,
			// and it uses index 2 for the root entry.
			m_imageList = CreateImageList(false);
			m_imageList.Images.Add(GALRALIX.Properties.Resources.catalog.ToBitmap());

			InitView(View.List);
		}

		private ImageList CreateImageList(bool large)
		{
			ImageList l = new ImageList();

			l.ColorDepth = ColorDepth.Depth32Bit;

			// The first image fixes ImageSize for the whole list, so every later image is scaled
			// to it.
			Image img = LoadShellImage(0, large, GALRALIX.X3E.Resources.NewDocument);
			l.ImageSize = img.Size;
			l.Images.Add(img);

			l.Images.Add(LoadShellImage(3, large, GALRALIX.X3E.Resources.Open));

			return l;
		}

		// shell32 icon, or the built-in image where there is no shell32 (Mono)
		private static Image LoadShellImage(int index, bool large, MultiIcon builtIn)
		{
			Icon icn = ImageExtractor.LoadIcon("shell32.dll", index, large);
			return icn != null ? icn.ToBitmap() : builtIn.ToImage(large ? new Size(32, 32) : new Size(16, 16));
		}
		public DialogResult ShowOpen(IWin32Window owner)
		{
			return ShowCore(owner, Mode.open);
		}
		public DialogResult ShowSave(IWin32Window owner)
		{
			return ShowCore(owner, Mode.save);
		}

		private void btnCloseDialog_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Retry;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Navigate(false);
		}

		private string GetCaption()
		{
			if (m_mode != Mode.open)
				return "Save as";

			return "Open";
		}

		/// <summary>
		/// Returns Abort without showing the form when the catalog cannot be opened. Otherwise it
		/// returns whatever result the user closes the form with.
		/// </summary>
		private DialogResult ShowCore(IWin32Window owner, Mode mode)
		{
			string catPath, filename;
			
			GALRALIX.X2Core.X2FD.Path.Parse(FileName, out catPath, out filename);

			// When the parse yields no catalog part, the whole parsed name is used as the catalog
			// path and no file is preselected.
			if (string.IsNullOrEmpty(catPath))
			{
				catPath = filename;
				filename = "";
			}

			m_mode = mode;
			lblOpenSave.Text = (mode == Mode.open) ? "Look in" : "Save as";
			lblType.Text = (mode == Mode.open) ? "Files of type:" : "Save as type:";

			m_isVFS = catPath != null && catPath == "x3e://vfs";

			Text = "";
			if (!m_isVFS)
				Text = catPath + " - ";

			Text += GetCaption();

			try
			{
				if (!m_isVFS)
				{
					m_fs = HfsBuilder.CreateFromCatalog(catPath);
				}
				else
				{
					m_fs = Program.fileSystem;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format("Error opening catalog {0}:\n\n{1}", catPath, ex.Message), GetCaption());
				return DialogResult.Abort;
			}
			fileView.LabelEdit = !m_fs.isFixed;
			btnCloseDialog.Visible = !m_isVFS;
			cmbFileName.Text = System.IO.Path.GetFileName(filename);
			// Only the directory part of the inner path is kept, without leading or trailing
			// backslashes. For example, "\t\0001.xml" puts "0001.xml" in the name box and looks up
			// "t".
			filename = (filename.Length > 0) ? Path.GetDirectoryName(filename) : "";
			if (filename.Length > 0 && filename[0] == '\\')
				filename = filename.Substring(1);
			if (filename.Length > 0 && filename[filename.Length - 1] == '\\')
				filename = filename.Substring(0, filename.Length - 1);

			HfsNode node = m_fs.FindFirst(filename);
			// An unknown start folder falls back to the root.
			if (node == null)
				node = m_fs;
			// Walks up the parents and inserts each directory at the front, so the stack ends up
			// ordered root first. A file node found by the lookup is skipped, leaving its folder
			// as the current one.
			while (node != null)
			{
				if (node is HfsDirectory)
					m_dirStack.Insert(0, node as HfsDirectory);
				node = node.parent;
			}

			// The split menu for the catalog manager is offered only when opening from a real
			// catalog and the plugin is registered.
			if (!m_isVFS && mode == Mode.open)
			{
				RegisteredPlugin p = Program.registeredPlugins["CatManager"];
				if (p != null)
				{
					btnOK.SplitMenuStrip = openDropdownMenu;
					openCatalogInCatManagerToolStripMenuItem.Text = string.Format("Open catalog in {0}", p.pluginName);
				}
			}

			// Setting this selects the first filter, which already refreshes the list through
			// cmbFilter_SelectedIndexChanged.
			if (filterIndex <= 0)
				filterIndex = 1;
			ShowDirectory();

			// Select current file if it's visible
			HfsNode current = currentDir.FindFirst(cmbFileName.Text);
			int index = fileView.Items.IndexOf(current);
			if (index >= 0)
			{
				System.Windows.Forms.ListViewItem item = fileView.Items[index];

				item.Selected = true;
				item.Focused = true;
				item.EnsureVisible();
			}
			return ShowDialog(owner);
		}

		private string GetPath()
		{
			return currentDir.GetFullPath(true);
		}

		private HfsDirectory currentDir
		{
			get
			{
				return m_dirStack[m_dirStack.Count - 1];
			}
		}

		/// <summary>
		/// Does nothing until ShowCore has built the file system, so filter changes made during
		/// setup are safe.
		/// </summary>
		private void ShowDirectory()
		{
			if (m_fs == null)
				return;

			List<HfsNode> nodes = new List<HfsNode>();

			cmbFileName.AutoCompleteCustomSource.Clear();
			foreach (HfsNode node in currentDir)
			{
				if (m_traits.Filter(node))
					nodes.Add(node);

				// Autocomplete offers every name in the folder, including names the current filter
				// hides.
				cmbFileName.AutoCompleteCustomSource.Add(node.name);
			}

			fileView.Load(nodes);

			// Resets the OK button text, because the reloaded list has nothing selected.
			ItemSelected(null);

			// Load file system hierarchy combo box
			cmbDirStructure.Items.Clear();
			int indent = 0;
			foreach (HfsDirectory d in m_dirStack)
			{
				// Each stack level is indented one step further. The root gets the catalog icon
				// and every other level gets the folder icon.
				cmbDirStructure.Items.Add(new DirItem(d, indent, m_imageList.Images[(indent == 0) ? 2 : 1]));
				indent++;
			}
			m_loadingDirCombo = true;
			cmbDirStructure.SelectedIndex = cmbDirStructure.Items.Count - 1;
			m_loadingDirCombo = false;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Keeps a 10-pixel gap between the list and the file name box whenever the form is
			// resized.
			fileView.Height = cmbFileName.Top - fileView.Top - 10;
		}

		private void fileView_ItemActivate(object sender, EventArgs e)
		{
			Navigate(true);
		}

		/// <summary>
		/// A selected list item takes priority when fromListView is true; otherwise the typed name
		/// is looked up in the current folder. A directory is entered instead of being returned. An
		/// existing file returns its physical name, after a confirmation prompt in save mode.
		/// </summary>
		private void Navigate(bool fromListView)
		{
			HfsNode node = null;
			if (fromListView)
			{
				if (fileView.SelectedItems.Count > 0)
					node = (HfsNode)fileView.SelectedItems[0].Tag;
			}

			if (node == null && cmbFileName.Text.Length > 0)
				node = currentDir.FindFirst(cmbFileName.Text);

			if (node is HfsDirectory)
			{
				m_dirStack.Add(node as HfsDirectory);
				ShowDirectory();
			}
			else
			{
				if (node != null)
				{
					if (m_mode == Mode.save)
					{
						if (MessageBox.Show(Owner, string.Format("\"{0}\" already exists.\nDo you want to replace it?", node.name), GetCaption(),
							MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							return;
						}
					}
					FileName = ((HfsFile)node).physicalName;
				}
				else
				{
					// In save mode a name that does not exist is accepted as a new file; in open
					// mode it is refused.
					if (m_mode == Mode.open)
					{
						MessageBox.Show(this, string.Format("File \"{0}\" does not exist.", cmbFileName.Text),
							GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}

					FileName = cmbFileName.Text;
					// In save mode a name typed without an extension gets one from the selected
					// filter. With pattern "*.xml", "ship" becomes "ship.xml". A pattern of "*.*"
					// gives ".*", which is not added.
					if (m_mode == Mode.save && Path.GetExtension(FileName) == "" && cmbFilter.SelectedIndex >= 0 && cmbFilter.SelectedIndex < m_filterExtensions.Count)
					{
						string ext = Path.GetExtension(m_filterExtensions[cmbFilter.SelectedIndex]);
						if (ext != ".*")
							FileName += ext;

						// Appending the extension can produce a name that already exists, so the
						// replace prompt is asked again for that name.
						node = currentDir.FindFirst(FileName);
						if (node != null)
						{
							if (MessageBox.Show(Owner, string.Format("\"{0}\" already exists.\nDo you want to replace it?", node.name), GetCaption(),
								MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							{
								return;
							}
						}
					}
					FileName = HfsNode.Combine(currentDir.GetFullPath(), FileName);	// a name typed with its extension is in the catalog too
				}

				DialogResult = DialogResult.OK;
			}
		}

		private void btnUp_Click(object sender, EventArgs e)
		{
			MoveUp();
		}

		private void MoveUp()
		{
			// The root is never removed, so currentDir always has an entry to read.
			if (m_dirStack.Count > 1)
			{
				m_dirStack.RemoveAt(m_dirStack.Count - 1);
				ShowDirectory();
			}
		}

		private void fileView_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Back:
					MoveUp();
					break;
				case Keys.F2:
					// Renaming is allowed only on a file system that is not fixed, which matches
					// the LabelEdit setting made in ShowCore.
					if (!m_fs.isFixed && fileView.SelectedItems.Count > 0)
						fileView.SelectedItems[0].BeginEdit();
					break;
			}
		}

		private void fileView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				ItemSelected(e.Item);
			}
		}

		private void ItemSelected(ListViewItem item)
		{
			string newCmd = null;
			if (item != null)
			{
				HfsNode node = (HfsNode)item.Tag;
				cmbFileName.Text = node.name;
				if (m_mode == Mode.save)
				{
					// In save mode, selecting a folder changes the button to "Open", because
					// confirming it enters the folder instead of saving.
					if (node is HfsDirectory)
						newCmd = "Open";
				}
			}

			if (newCmd == null)
				newCmd = (m_mode == Mode.open) ? "Open" : "Save";
			btnOK.Text = newCmd;
		}

		private void menuItemIcons_Click(object sender, EventArgs e)
		{
			InitView(System.Windows.Forms.View.LargeIcon);
		}

		private void menuItemList_Click(object sender, EventArgs e)
		{
			InitView(System.Windows.Forms.View.List);
		}

		private void InitView(System.Windows.Forms.View view)
		{
			// Each image list is created the first time its view is used and is reused after that.
			if (view == System.Windows.Forms.View.LargeIcon && fileView.LargeImageList == null)
			{
				fileView.LargeImageList = CreateImageList(true);
			}
			else if (view == System.Windows.Forms.View.List && fileView.SmallImageList == null)
			{
				fileView.SmallImageList = CreateImageList(false);
			}
			fileView.View = view;
			menuItemIcons.Checked = (view == System.Windows.Forms.View.LargeIcon);
			menuItemList.Checked = (view == System.Windows.Forms.View.List);
		}

		private void cmbDirStructure_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Trims the stack down to the chosen breadcrumb. For example, choosing index 1 of a
			// four-level path leaves the root and its child. During loading the last entry is
			// selected, so nothing is removed.
			while (m_dirStack.Count > cmbDirStructure.SelectedIndex + 1)
			{
				m_dirStack.RemoveAt(m_dirStack.Count - 1);
			}
			if (!m_loadingDirCombo)
				ShowDirectory();
		}

		private void ParseFilter(string filter)
		{
			// Expects "description|pattern" pairs. Pairs whose pattern is "*.cat" (compared
			// without case) are dropped, so catalogs are never offered as a file type.
			string[] filters = filter.Split('|');

			for (int i = 0; i < filters.Length; i += 2)
			{
				string ext = filters[i + 1];
				if (string.Compare(ext, @"*.cat", true) != 0)
				{
					cmbFilter.Items.Add(filters[i]);
					m_filterExtensions.Add(ext);
				}
			}

			if (cmbFilter.Items.Count > 0)
				cmbFilter.SelectedIndex = 0;
		}

		private void cmbFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With no selection, the previous pattern stays active and the list is only refreshed.
			if (cmbFilter.SelectedIndex >= 0)
				m_traits.filter = m_filterExtensions[cmbFilter.SelectedIndex];

			ShowDirectory();
		}

		private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Navigate(false);
		}

		private void openCatalogInCatManagerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenCatalog();
		}

		/// <summary>
		/// Returns the catalog itself as FileName instead of a file inside it.
		/// </summary>
		private void OpenCatalog()
		{
			FileName = m_fs.name;
			DialogResult = DialogResult.OK;
		}

		private void cmbFileName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				Navigate(false);
		}

		private void newDirToolStripDropDownButton_Click(object sender, EventArgs e)
		{
			CreateNewDirectory();
		}

		private void CreateNewDirectory()
		{
			int suffix = 1;
			string name;
			// Picks the first free name: "New folder", then "New folder (2)", "New folder (3)" and
			// so on.
			do
			{
				name = "New folder";

				if (suffix > 1)
					name += string.Format(" ({0})", suffix);

				suffix++;

			} while (currentDir.FindFirst(name) != null);

			HfsDirectory newDir;
			try
			{
				newDir = currentDir.CreateDirectory(name);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}

			// Force refresh the file list
			fileView.Load(currentDir);

			//
			// Initiate renaming for new folder
			//
			ListViewItem item = fileView.Items[fileView.Items.IndexOf(newDir)];

			item.Selected = true;
			item.Focused = true;
			item.EnsureVisible();
			item.BeginEdit();
		}

		private void fileView_AfterLabelEdit(object sender, LabelEditEventArgs a)
		{
			// A null label means the edit ended without a change, so there is nothing to rename.
			if (a.Label == null)
				return;

			HfsNode item = (HfsNode)fileView.Items[a.Item].Tag;

			try
			{
				item.Rename(a.Label);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Error renaming:\n\n" + ex.Message, GetCaption(), MessageBoxButtons.OK, MessageBoxIcon.Stop);

				// Cancel editing
				a.CancelEdit = true;
			}
		}

		private enum Mode
		{
			open, save
		}

		class FileTraits : ObjectListViewTraits<HfsNode>, IFilter
		{
			/// <summary>
			/// Trimmed patterns from the last filter split on ';'. It stays null until a filter is
			/// assigned, and while it is null every node passes.
			/// </summary>
			string[] m_extensions;
			public string filter
			{
				set
				{
					string[] parts = value.Split(';');
					m_extensions = new string[parts.Length];
					for (int i = 0; i < parts.Length; i++)
						m_extensions[i] = parts[i].Trim();
				}
			}

			public override void UpdateListItem(ListViewItem item, HfsNode o)
			{
				item.Text = Path.GetFileName(o.name);
				if (o is HfsDirectory)
				{
					// Matches the image lists built by CreateImageList, where index 1 is the
					// folder image and index 0 is the file image.
					item.ImageIndex = 1;
					return;
				}
				item.ImageIndex = 0;
			}

			/// <summary>
			/// Directories always pass so the user can still navigate. A file passes if the
			/// file-name part of its physical name matches any of the patterns.
			/// </summary>
			public bool Filter(object value)
			{
				HfsNode node = (HfsNode)value;

				if (node is HfsDirectory || m_extensions == null)
					return true;

				HfsFile f = (HfsFile)value;
				string name = Path.GetFileName(f.physicalName);
				foreach (string wildcard in m_extensions)
				{
					if (Wildcard.IsFileNameMatch(name, wildcard))
						return true;
				}

				return false;
			}
		}

		class DirItem : ComboBoxItemLite
		{
			/// <summary>
			/// Pixels of horizontal offset per level in the breadcrumb drop-down.
			/// </summary>
			const int indentSize = 16;

			public int indent;
			StringFormat format;

			public HfsDirectory dir;

			public DirItem(HfsDirectory dir, int indent, Image img)
			{
				this.indent = indent;

				this.image = img;
				this.dir = dir;

				// The root's name is cut to its file-name part for display; deeper levels show
				// their name as it is.
				if (dir.parent == null)
					text = Path.GetFileName(dir.name);
				else
					text = dir.name;

				format = StringFormat.GenericDefault;
				format.Alignment = StringAlignment.Near;
			}

			public override void Render(DrawItemEventArgs e)
			{
				SolidBrush brush = new SolidBrush(e.BackColor);
				SolidBrush textBrush = new SolidBrush(e.ForeColor);
				e.Graphics.FillRectangle(brush, e.Bounds);
				e.DrawFocusRectangle();

				int imgWidth = 0;
				// 0x1000 is DrawItemState.ComboBoxEdit. The closed combo's edit area is drawn
				// without indent, and only the drop-down rows are indented.
				int indent = (((int)(e.State) & 0x1000) > 0) ? 0 : (this.indent * indentSize);
				Rectangle bounds = e.Bounds;
				bounds.X += indent;
				bounds.Width -= indent;

				if (image != null)
				{
					Size imgSize = new Size();
					// The image is scaled to fit the row height while keeping its proportions. A
					// 16×16 image in a 13-pixel row gives a scale of 0.8125 and a size of 13×13,
					// and the text starts right after it.
					imgSize.Height = Math.Min(bounds.Height, image.Height);
					float scaleFactor = (float)imgSize.Height / (float)image.Height;
					imgSize.Width = (int)Math.Round(image.Width * scaleFactor);
					e.Graphics.DrawImage(image, new Rectangle(bounds.Location, imgSize));
					imgWidth = imgSize.Width;
				}
				bounds.X += imgWidth;
				bounds.Width -= imgWidth;

				e.Graphics.DrawString(text, e.Font, textBrush, bounds, format);

				brush.Dispose();
				textBrush.Dispose();
			}
		}
	}
}
