using System;
using System.Windows.Forms;
using GALRALIX.X3E;

namespace GALRALIX.X3E.TFileEditor
{
    partial class BulletView
    {
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.generalView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.flagGroupBox = new GALRALIX.X3E.UI.AutoSizeGroupBox();
            this.flagsPanel = new GALRALIX.X3E.UI.MyFlowLayoutPanel();
            this.dataView = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.mainSplitter.Panel1.SuspendLayout();
            this.mainSplitter.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.flagGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // propView
            // 
            this.propView.Dock = System.Windows.Forms.DockStyle.None;
            this.propView.Location = new System.Drawing.Point(106, 35);
            this.propView.Size = new System.Drawing.Size(338, 55);
            this.propView.Visible = false;
            // 
            // mainSplitter
            // 
            this.mainSplitter.Panel1.Controls.Add(this.tabControl1);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(526, 240);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.generalView);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(518, 214);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // generalView
            // 
            this.generalView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.generalView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.generalView.FullRowSelect = true;
            this.generalView.HideSelection = false;
            this.generalView.Location = new System.Drawing.Point(3, 3);
            this.generalView.Name = "generalView";
            this.generalView.Size = new System.Drawing.Size(512, 208);
            this.generalView.TabIndex = 2;
            this.generalView.UseCompatibleStateImageBehavior = false;
            this.generalView.View = System.Windows.Forms.View.Details;
            this.generalView.ItemActivate += new System.EventHandler(this.anyPropView_ItemActivate);
            this.generalView.Resize += new System.EventHandler(this.view_Resize);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 171;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Value";
            this.columnHeader2.Width = 302;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.Transparent;
            this.tabPage2.Controls.Add(this.flagGroupBox);
            this.tabPage2.Controls.Add(this.dataView);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(518, 214);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Bullet data";
            // 
            // flagGroupBox
            // 
            this.flagGroupBox.AutoSize = true;
            this.flagGroupBox.Controls.Add(this.flagsPanel);
            this.flagGroupBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flagGroupBox.Location = new System.Drawing.Point(3, 182);
            this.flagGroupBox.Name = "flagGroupBox";
            this.flagGroupBox.Size = new System.Drawing.Size(512, 29);
            this.flagGroupBox.TabIndex = 4;
            this.flagGroupBox.TabStop = false;
            this.flagGroupBox.Text = "Flags";
            this.flagGroupBox.Resize += new System.EventHandler(this.flagGroupBox_Resize);
            // 
            // flagsPanel
            // 
            this.flagsPanel.AutoSize = true;
            this.flagsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.flagsPanel.Location = new System.Drawing.Point(3, 16);
            this.flagsPanel.MinimumSize = new System.Drawing.Size(0, 10);
            this.flagsPanel.Name = "flagsPanel";
            this.flagsPanel.Size = new System.Drawing.Size(506, 10);
            this.flagsPanel.TabIndex = 0;
            // 
            // dataView
            // 
            this.dataView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.dataView.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataView.FullRowSelect = true;
            this.dataView.HideSelection = false;
            this.dataView.Location = new System.Drawing.Point(3, 3);
            this.dataView.Name = "dataView";
            this.dataView.Size = new System.Drawing.Size(512, 120);
            this.dataView.TabIndex = 1;
            this.dataView.UseCompatibleStateImageBehavior = false;
            this.dataView.View = System.Windows.Forms.View.Details;
            this.dataView.ItemActivate += new System.EventHandler(this.anyPropView_ItemActivate);
            this.dataView.Resize += new System.EventHandler(this.view_Resize);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Name";
            this.columnHeader3.Width = 171;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Value";
            this.columnHeader4.Width = 302;
            // 
            // BulletView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BulletView";
            this.mainSplitter.Panel1.ResumeLayout(false);
            this.mainSplitter.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.flagGroupBox.ResumeLayout(false);
            this.flagGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ListView dataView;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ListView generalView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private GALRALIX.X3E.UI.AutoSizeGroupBox flagGroupBox;
        private GALRALIX.X3E.UI.MyFlowLayoutPanel flagsPanel;

    }
}
