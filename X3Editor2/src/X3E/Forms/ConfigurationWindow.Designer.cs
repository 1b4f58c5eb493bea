namespace GALRALIX.X3E.Forms {
    partial class ConfigurationWindow {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent( ) {
            this.tree = new System.Windows.Forms.TreeView( );
            this.splitter = new System.Windows.Forms.SplitContainer( );
            this.lblPageTitle = new GALRALIX.X3E.UI.GradientLabel( );
            this.splitter.Panel1.SuspendLayout( );
            this.splitter.Panel2.SuspendLayout( );
            this.splitter.SuspendLayout( );
            this.SuspendLayout( );
            // 
            // tree
            // 
            this.tree.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.tree.HideSelection = false;
            this.tree.Location = new System.Drawing.Point( 0, 3 );
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size( 142, 333 );
            this.tree.TabIndex = 7;
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.tree_AfterSelect );
            this.tree.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler( this.tree_BeforeSelect );
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitter.Location = new System.Drawing.Point( 0, 0 );
            this.splitter.Name = "splitter";
            // 
            // splitter.Panel1
            // 
            this.splitter.Panel1.Controls.Add( this.tree );
            // 
            // splitter.Panel2
            // 
            this.splitter.Panel2.Controls.Add( this.lblPageTitle );
            this.splitter.Panel2.Resize += new System.EventHandler( this.splitter_Panel2_Resize );
            this.splitter.Size = new System.Drawing.Size( 493, 336 );
            this.splitter.SplitterDistance = 142;
            this.splitter.SplitterWidth = 6;
            this.splitter.TabIndex = 8;
            // 
            // lblPageTitle
            // 
            this.lblPageTitle.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.lblPageTitle.BackColor = System.Drawing.Color.DarkGray;
            this.lblPageTitle.EndColor = System.Drawing.SystemColors.Control;
            this.lblPageTitle.FillMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.lblPageTitle.Font = new System.Drawing.Font( "Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 238 ) ) );
            this.lblPageTitle.Location = new System.Drawing.Point( 0, 3 );
            this.lblPageTitle.Name = "lblPageTitle";
            this.lblPageTitle.Size = new System.Drawing.Size( 345, 23 );
            this.lblPageTitle.StartColor = System.Drawing.Color.DarkGray;
            this.lblPageTitle.TabIndex = 1;
            this.lblPageTitle.Text = "[page]";
            this.lblPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ConfigurationWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.splitter );
            this.Name = "ConfigurationWindow";
            this.Size = new System.Drawing.Size( 493, 336 );
            this.splitter.Panel1.ResumeLayout( false );
            this.splitter.Panel2.ResumeLayout( false );
            this.splitter.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        private System.Windows.Forms.TreeView tree;
        private System.Windows.Forms.SplitContainer splitter;
        private GALRALIX.X3E.UI.GradientLabel lblPageTitle;
    }
}
