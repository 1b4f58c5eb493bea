namespace GALRALIX.X3E.CatManager.ModMan
{
    partial class ModMan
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
            if (disposing)
            {
                if (m_catMan != null)
                {
                    m_catMan.editor.GameDataChanged -= OnGameDataChanged;
                    m_catMan.catalogCreated -= OnCatalogCreated;
                    m_catMan.catalogDeleted -= OnCatalogDeleted;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.modView = new GALRALIX.UI.ObjectListView();
            this.columnHeader1 = (new System.Windows.Forms.ColumnHeader());
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.activateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();

            // 
            // modView
            // 

            this.modView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                    this.columnHeader1
                                                                      });
            this.modView.ContextMenuStrip = this.contextMenu;
            this.modView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modView.FullRowSelect = true;
            this.modView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.modView.HideSelection = false;
            this.modView.Location = new System.Drawing.Point(0, 0);
            this.modView.Name = "modView";
            this.modView.Size = new System.Drawing.Size(175, 267);
            this.modView.TabIndex = 0;
            this.modView.UseCompatibleStateImageBehavior = false;
            this.modView.View = System.Windows.Forms.View.Details;
            this.modView.ItemActivate += new System.EventHandler(this.modView_ItemActivate);
            this.modView.Resize += new System.EventHandler(this.modView_Resize);
            this.modView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.modView_KeyDown);

            // 
            // contextMenu
            // 

            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                                                                     this.activateToolStripMenuItem,
                                                                     this.openToolStripMenuItem,
                                                                     this.newToolStripMenuItem,
                                                                     this.deleteToolStripMenuItem
                                                                   });
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.Size = new System.Drawing.Size(188, 114);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);

            // 
            // activateToolStripMenuItem
            // 

            this.activateToolStripMenuItem.Name = "activateToolStripMenuItem";
            this.activateToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.activateToolStripMenuItem.Text = "[activate/deactivate]";
            this.activateToolStripMenuItem.Click += new System.EventHandler(this.activateToolStripMenuItem_Click);

            // 
            // openToolStripMenuItem
            // 

            this.openToolStripMenuItem.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);

            // 
            // newToolStripMenuItem
            // 

            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.newToolStripMenuItem.Text = "New...";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);

            // 
            // deleteToolStripMenuItem
            // 

            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(187, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            
            //
            // ModMan
            //

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.modView);
            this.Name = "ModMan";
            this.Size = new System.Drawing.Size(175, 267);

            this.contextMenu.ResumeLayout( false );
            this.ResumeLayout(false);
        }

        #endregion

        private GALRALIX.UI.ObjectListView modView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem activateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
    }
}
