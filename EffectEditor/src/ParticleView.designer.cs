namespace GALRALIX.X3E.EffectEditor
{
    partial class ParticleView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParticleView));
            this.emitterPropView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.propertiesContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newPropToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editPropToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deletePropToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.emitterView = new GALRALIX.UI.ObjectListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.emitterContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.newEmitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteEmitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.copyEmitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteEmitterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkFlagTrail = new System.Windows.Forms.CheckBox();
            this.chkFlag2d = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.descIDLink = new System.Windows.Forms.LinkLabel();
            this.descLink = new System.Windows.Forms.LinkLabel();
            this.propertiesContextMenu.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.emitterContextMenu.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // emitterPropView
            // 
            this.emitterPropView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.emitterPropView.ContextMenuStrip = this.propertiesContextMenu;
            this.emitterPropView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emitterPropView.FullRowSelect = true;
            this.emitterPropView.HideSelection = false;
            this.emitterPropView.Location = new System.Drawing.Point(0, 0);
            this.emitterPropView.MultiSelect = false;
            this.emitterPropView.Name = "emitterPropView";
            this.emitterPropView.Size = new System.Drawing.Size(499, 202);
            this.emitterPropView.TabIndex = 2;
            this.emitterPropView.UseCompatibleStateImageBehavior = false;
            this.emitterPropView.View = System.Windows.Forms.View.Details;
            this.emitterPropView.ItemActivate += new System.EventHandler(this.emitterPropView_ItemActivate);
            this.emitterPropView.Resize += new System.EventHandler(this.OnViewResize);
            this.emitterPropView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.emitterPropView_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            // 
            // propertiesContextMenu
            // 
            this.propertiesContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newPropToolStripMenuItem,
            this.editPropToolStripMenuItem,
            this.deletePropToolStripMenuItem});
            this.propertiesContextMenu.Name = "contextMenuStrip1";
            this.propertiesContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.propertiesContextMenu.Size = new System.Drawing.Size(153, 92);
            this.propertiesContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.propertiesContextMenu_Opening);
            // 
            // newPropToolStripMenuItem
            // 
            this.newPropToolStripMenuItem.Name = "newPropToolStripMenuItem";
            this.newPropToolStripMenuItem.ShortcutKeyDisplayString = "Ins";
            this.newPropToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.newPropToolStripMenuItem.Text = "New...";
            this.newPropToolStripMenuItem.Click += new System.EventHandler(this.newPropToolStripMenuItem_Click);
            // 
            // editPropToolStripMenuItem
            // 
            this.editPropToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.editPropToolStripMenuItem.Name = "editPropToolStripMenuItem";
            this.editPropToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.editPropToolStripMenuItem.Text = "Edit";
            this.editPropToolStripMenuItem.Click += new System.EventHandler(this.editPropToolStripMenuItem_Click);
            // 
            // deletePropToolStripMenuItem
            // 
            this.deletePropToolStripMenuItem.Name = "deletePropToolStripMenuItem";
            this.deletePropToolStripMenuItem.ShortcutKeyDisplayString = "Del";
            this.deletePropToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.deletePropToolStripMenuItem.Text = "Delete";
            this.deletePropToolStripMenuItem.Click += new System.EventHandler(this.deletePropToolStripMenuItem_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripButton,
            this.removeToolStripButton});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Location = new System.Drawing.Point(0, 43);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(603, 25);
            this.toolStrip.TabIndex = 3;
            this.toolStrip.Text = "toolStrip1";
            // 
            // addToolStripButton
            // 
            this.addToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.addToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("addToolStripButton.Image")));
            this.addToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.addToolStripButton.Name = "addToolStripButton";
            this.addToolStripButton.Size = new System.Drawing.Size(67, 22);
            this.addToolStripButton.Text = "Add emitter";
            this.addToolStripButton.Click += new System.EventHandler(this.addToolStripButton_Click);
            // 
            // removeToolStripButton
            // 
            this.removeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.removeToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("removeToolStripButton.Image")));
            this.removeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.removeToolStripButton.Name = "removeToolStripButton";
            this.removeToolStripButton.Size = new System.Drawing.Size(87, 22);
            this.removeToolStripButton.Text = "Remove emitter";
            this.removeToolStripButton.Click += new System.EventHandler(this.removeToolStripButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 68);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.emitterView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.emitterPropView);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Size = new System.Drawing.Size(603, 251);
            this.splitContainer1.SplitterDistance = 100;
            this.splitContainer1.TabIndex = 4;
            // 
            // emitterView
            // 
            this.emitterView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5});
            this.emitterView.ContextMenuStrip = this.emitterContextMenu;
            this.emitterView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emitterView.FullRowSelect = true;
            this.emitterView.HideSelection = false;
            this.emitterView.Location = new System.Drawing.Point(0, 0);
            this.emitterView.MultiSelect = false;
            this.emitterView.Name = "emitterView";
            this.emitterView.Size = new System.Drawing.Size(100, 251);
            this.emitterView.TabIndex = 1;
            this.emitterView.UseCompatibleStateImageBehavior = false;
            this.emitterView.View = System.Windows.Forms.View.Details;
            this.emitterView.Resize += new System.EventHandler(this.emitterView_Resize);
            this.emitterView.SelectedIndexChanged += new System.EventHandler(this.emitterView_SelectedIndexChanged);
            this.emitterView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.emitterView_KeyDown);
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Emitter";
            this.columnHeader5.Width = 93;
            // 
            // emitterContextMenu
            // 
            this.emitterContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newEmitterToolStripMenuItem,
            this.deleteEmitterToolStripMenuItem,
            this.toolStripSeparator1,
            this.copyEmitterToolStripMenuItem,
            this.pasteEmitterToolStripMenuItem});
            this.emitterContextMenu.Name = "emitterContextMenu";
            this.emitterContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.emitterContextMenu.Size = new System.Drawing.Size(139, 98);
            this.emitterContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.emitterContextMenu_Opening);
            // 
            // newEmitterToolStripMenuItem
            // 
            this.newEmitterToolStripMenuItem.Name = "newEmitterToolStripMenuItem";
            this.newEmitterToolStripMenuItem.ShortcutKeyDisplayString = "Ins";
            this.newEmitterToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.newEmitterToolStripMenuItem.Text = "New";
            this.newEmitterToolStripMenuItem.Click += new System.EventHandler(this.newEmitterToolStripMenuItem_Click);
            // 
            // deleteEmitterToolStripMenuItem
            // 
            this.deleteEmitterToolStripMenuItem.Name = "deleteEmitterToolStripMenuItem";
            this.deleteEmitterToolStripMenuItem.ShortcutKeyDisplayString = "Del";
            this.deleteEmitterToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.deleteEmitterToolStripMenuItem.Text = "Delete";
            this.deleteEmitterToolStripMenuItem.Click += new System.EventHandler(this.deleteEmitterToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(135, 6);
            // 
            // copyEmitterToolStripMenuItem
            // 
            this.copyEmitterToolStripMenuItem.Name = "copyEmitterToolStripMenuItem";
            this.copyEmitterToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.copyEmitterToolStripMenuItem.Text = "Copy";
            this.copyEmitterToolStripMenuItem.Click += new System.EventHandler(this.copyEmitterToolStripMenuItem_Click);
            // 
            // pasteEmitterToolStripMenuItem
            // 
            this.pasteEmitterToolStripMenuItem.Name = "pasteEmitterToolStripMenuItem";
            this.pasteEmitterToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
            this.pasteEmitterToolStripMenuItem.Text = "Paste";
            this.pasteEmitterToolStripMenuItem.Click += new System.EventHandler(this.pasteEmitterToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkFlagTrail);
            this.groupBox1.Controls.Add(this.chkFlag2d);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox1.Location = new System.Drawing.Point(0, 202);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(499, 49);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Flags";
            // 
            // chkFlagTrail
            // 
            this.chkFlagTrail.AutoSize = true;
            this.chkFlagTrail.Location = new System.Drawing.Point(52, 19);
            this.chkFlagTrail.Name = "chkFlagTrail";
            this.chkFlagTrail.Size = new System.Drawing.Size(46, 17);
            this.chkFlagTrail.TabIndex = 1;
            this.chkFlagTrail.Text = "Trail";
            this.chkFlagTrail.UseVisualStyleBackColor = true;
            this.chkFlagTrail.CheckedChanged += new System.EventHandler(this.chkFlagTrail_CheckedChanged);
            // 
            // chkFlag2d
            // 
            this.chkFlag2d.AutoSize = true;
            this.chkFlag2d.Location = new System.Drawing.Point(6, 19);
            this.chkFlag2d.Name = "chkFlag2d";
            this.chkFlag2d.Size = new System.Drawing.Size(40, 17);
            this.chkFlag2d.TabIndex = 0;
            this.chkFlag2d.Text = "2D";
            this.chkFlag2d.UseVisualStyleBackColor = true;
            this.chkFlag2d.CheckedChanged += new System.EventHandler(this.chkFlag2d_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.descIDLink);
            this.panel1.Controls.Add(this.descLink);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(603, 43);
            this.panel1.TabIndex = 5;
            // 
            // descIDLink
            // 
            this.descIDLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.descIDLink.LinkColor = System.Drawing.Color.MediumBlue;
            this.descIDLink.Location = new System.Drawing.Point(3, 17);
            this.descIDLink.Name = "descIDLink";
            this.descIDLink.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.descIDLink.Size = new System.Drawing.Size(597, 17);
            this.descIDLink.TabIndex = 1;
            this.descIDLink.TabStop = true;
            this.descIDLink.Text = "Description ID";
            this.descIDLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.descIDLink_LinkClicked);
            // 
            // descLink
            // 
            this.descLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.descLink.LinkColor = System.Drawing.Color.MediumBlue;
            this.descLink.Location = new System.Drawing.Point(3, 0);
            this.descLink.Name = "descLink";
            this.descLink.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.descLink.Size = new System.Drawing.Size(597, 17);
            this.descLink.TabIndex = 0;
            this.descLink.TabStop = true;
            this.descLink.Text = "Description";
            this.descLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.descLink_LinkClicked);
            // 
            // ParticleView
            // 
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.panel1);
            this.Name = "ParticleView";
            this.Size = new System.Drawing.Size(603, 319);
            this.propertiesContextMenu.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.emitterContextMenu.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView emitterPropView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton addToolStripButton;
        private System.Windows.Forms.ToolStripButton removeToolStripButton;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private GALRALIX.UI.ObjectListView emitterView;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkFlag2d;
        private System.Windows.Forms.CheckBox chkFlagTrail;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel descIDLink;
        private System.Windows.Forms.LinkLabel descLink;
        private System.Windows.Forms.ContextMenuStrip propertiesContextMenu;
        private System.Windows.Forms.ToolStripMenuItem newPropToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editPropToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deletePropToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip emitterContextMenu;
        private System.Windows.Forms.ToolStripMenuItem newEmitterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteEmitterToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem copyEmitterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteEmitterToolStripMenuItem;
    }
}
