/*
 * Hosts an X3DEngine that renders into the sceneWindow panel, mirrors the engine's scene graph
 * into the sceneTree, and shows details of the chosen node in the status bar. The constructor
 * builds the controls, creates the engine on the panel, syncs the View menu checks with the
 * engine's state, fills the tree and starts a 200 ms timer. Selecting a tree node writes its type,
 * name and local and global positions to the status bar and makes it the engine's selected object.
 * Double-clicking a node points the camera at it, and each timer tick copies the engine's picking
 * ray into the status bar.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GALRALIX.X3E.ThreeDeeViewer.Graphics;
using GALRALIX.Data;
using System.IO;
using SlimDX;
using Format=SlimDX.Direct3D9.Format;

namespace GALRALIX.X3E.ThreeDeeViewer
{
    public class dxWindow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItemSettings;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItemSolid;
        private System.Windows.Forms.MenuItem menuItemWireFrame;
        private System.Windows.Forms.MenuItem menuItemTrace;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.StatusBarPanel statusBarPanel3;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView sceneTree;
		private System.Windows.Forms.Panel sceneWindow;
		private System.Windows.Forms.StatusBarPanel statusBarPanel4;
		private System.Windows.Forms.MenuItem menuItemGrid;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItem4;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Created in the constructor; released in both OnClosed and Dispose.
		/// </summary>
		private X3DEngine m_engine;

        public dxWindow()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			// The engine draws into sceneWindow, so InitializeComponent must have created the
			// panel before this line runs.
			m_engine = new X3DEngine(sceneWindow, null);
			// Menu checks are read back from the engine so the View menu starts out matching its
			// defaults.
			menuItemWireFrame.Checked = (m_engine.fillMode == SlimDX.Direct3D9.FillMode.WireFrame);
			menuItemSolid.Checked = !menuItemWireFrame.Checked;
			menuItemGrid.Checked = m_engine.displayGrid;

			ShowSceneContent();

			// 200 ms means the picking ray text refreshes five times a second.
			timer1.Interval = 200;
			timer1.Enabled = true;
		}

		protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
				m_engine.Dispose();
            }
            base.Dispose( disposing );
        }

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemSettings = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemSolid = new System.Windows.Forms.MenuItem();
			this.menuItemWireFrame = new System.Windows.Forms.MenuItem();
			this.menuItemGrid = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItemTrace = new System.Windows.Forms.MenuItem();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel4 = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanel3 = new System.Windows.Forms.StatusBarPanel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.sceneTree = new System.Windows.Forms.TreeView();
			this.sceneWindow = new System.Windows.Forms.Panel();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem1,
				this.menuItem2,
				this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItemExit});
			this.menuItem1.Text = "File";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 0;
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItemSettings});
			this.menuItem2.Text = "Edit";
			// 
			// menuItemSettings
			// 
			this.menuItemSettings.Index = 0;
			this.menuItemSettings.Text = "Settings";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItemSolid,
				this.menuItemWireFrame,
				this.menuItemGrid,
				this.menuItem4,
				this.menuItemTrace});
			this.menuItem3.Text = "View";
			// 
			// menuItemSolid
			// 
			this.menuItemSolid.Index = 0;
			this.menuItemSolid.RadioCheck = true;
			this.menuItemSolid.Text = "Solid";
			this.menuItemSolid.Click += new System.EventHandler(this.FillType_Click);
			// 
			// menuItemWireFrame
			// 
			this.menuItemWireFrame.Index = 1;
			this.menuItemWireFrame.RadioCheck = true;
			this.menuItemWireFrame.Text = "Wireframe";
			this.menuItemWireFrame.Click += new System.EventHandler(this.FillType_Click);
			// 
			// menuItemGrid
			// 
			this.menuItemGrid.Index = 2;
			this.menuItemGrid.Text = "Grid";
			this.menuItemGrid.Click += new System.EventHandler(this.menuItemGrid_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "-";
			// 
			// menuItemTrace
			// 
			this.menuItemTrace.Index = 4;
			this.menuItemTrace.Text = "Trace view";
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 548);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.statusBarPanel1,
				this.statusBarPanel2,
				this.statusBarPanel4,
				this.statusBarPanel3});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(822, 25);
			this.statusBar.TabIndex = 0;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel1.Name = "statusBarPanel1";
			this.statusBarPanel1.Width = 10;
			// 
			// statusBarPanel2
			// 
			this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel2.Name = "statusBarPanel2";
			this.statusBarPanel2.Width = 10;
			// 
			// statusBarPanel4
			// 
			this.statusBarPanel4.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.statusBarPanel4.Name = "statusBarPanel4";
			this.statusBarPanel4.Text = "statusBarPanel4";
			this.statusBarPanel4.Width = 97;
			// 
			// statusBarPanel3
			// 
			this.statusBarPanel3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel3.Name = "statusBarPanel3";
			this.statusBarPanel3.Width = 689;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(614, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(5, 548);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// sceneTree
			// 
			this.sceneTree.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.sceneTree.Dock = System.Windows.Forms.DockStyle.Right;
			this.sceneTree.HideSelection = false;
			this.sceneTree.Location = new System.Drawing.Point(619, 0);
			this.sceneTree.Name = "sceneTree";
			this.sceneTree.Size = new System.Drawing.Size(203, 548);
			this.sceneTree.TabIndex = 4;
			this.sceneTree.DoubleClick += new System.EventHandler(this.sceneTree_DoubleClick);
			this.sceneTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.sceneTree_AfterSelect);
			// 
			// sceneWindow
			// 
			this.sceneWindow.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sceneWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sceneWindow.Location = new System.Drawing.Point(0, 0);
			this.sceneWindow.Name = "sceneWindow";
			this.sceneWindow.Size = new System.Drawing.Size(614, 548);
			this.sceneWindow.TabIndex = 5;
			this.sceneWindow.TabStop = true;
			this.sceneWindow.MouseEnter += new System.EventHandler(this.sceneWindow_MouseEnter);
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// dxWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(822, 573);
			this.Controls.Add(this.sceneWindow);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.sceneTree);
			this.Controls.Add(this.statusBar);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "dxWindow";
			this.Text = "dx_test";
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel3)).EndInit();
			this.ResumeLayout(false);
		}

		private void FillType_Click(object sender, System.EventArgs e)
		{
			// Solid and Wireframe share this handler, so any sender other than menuItemSolid
			// selects wireframe.
			m_engine.fillMode = (sender == menuItemSolid ?
				SlimDX.Direct3D9.FillMode.Solid : SlimDX.Direct3D9.FillMode.WireFrame);

			(sender as MenuItem).Checked = true;
			if (sender == menuItemSolid)
			{
				menuItemWireFrame.Checked = false;
			}
			else
			{
				menuItemSolid.Checked = false;
			}
		}

		private void menuItemGrid_Click(object sender, System.EventArgs e)
		{
			// Toggles the flag, then reads it back so the check mark always follows the engine's
			// value.
			m_engine.displayGrid = !m_engine.displayGrid;
			menuItemGrid.Checked = m_engine.displayGrid;
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			m_engine.Dispose();

			base.OnClosed (e);
		}

        private void ShowSceneContent()
        {
			// Clearing first keeps a repeated call from adding the scene a second time.
			sceneTree.Nodes.Clear();
			WalkScene(sceneTree.Nodes, m_engine.scene);
        }

		private void WalkScene(TreeNodeCollection parent, Scene scene)
		{
			WalkChildren(parent, scene);
		}

		private void WalkChildren(TreeNodeCollection parent, System.Collections.Generic.IEnumerable<Scene.Node> nodes)
		{
			foreach(Scene.Node node in nodes)
			{
				// Each TreeNode keeps its Scene.Node in Tag, which is how the selection and
				// double-click handlers find the scene object again.
				TreeNode tNode = new TreeNode(node.resourceName);
				tNode.Tag = node;
				parent.Add(tNode);

				// Recursion adds the nodes depth-first, so the tree keeps the scene's nesting.
				WalkChildren(tNode.Nodes, node.children);
			}
		}

		private void sceneWindow_MouseEnter(object sender, System.EventArgs e)
		{
			// force the window to get the focus when the mouse is over it (so we can get the key events)
			sceneWindow.Focus();
		}

        private void sceneTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
			ShowObjectInfo(e.Node.Tag as Scene.Node);
        }

		private void ShowObjectInfo(Scene.Node link)
		{
			if (link == null)
			{
				return;
			}
			// Display the object's information on the top status bar
			string description = null, name = null;
			// Model nodes take their name from the loaded model's file and show a placeholder
			// until a model is loaded.
			Scene.ModelNode node = link as Scene.ModelNode;
			if (node != null)
			{
				if (node.model != null)
				{
					name = node.model.fileName;
				}
				else
				{
					name = "[not loaded]";
				}
			}
			else
			{
				name = link.fileName;
			}

			Scene.ObjectFlags flags = link.flags;
			// A node with no flags is shown as a plain model.
			if (flags == 0) flags = Scene.ObjectFlags.body;
			string type = null;
			if ((flags & Scene.ObjectFlags.scene) > 0)
			{
				type += "Scene,";
			}
			if ((flags & Scene.ObjectFlags.body) > 0)
			{
				type += "Model,";
			}
			if ((flags & Scene.ObjectFlags.camera) > 0)
			{
				type += "Camera,";
			}
			if ((flags & Scene.ObjectFlags.light) > 0)
			{
				type += "Light,";
			}
			if ((flags & Scene.ObjectFlags.direct) > 0)
			{
				type += "Direct,";
			}
			if (type != null)
			{
				// Drops the trailing comma, so scene and camera flags give "Scene,Camera,", which
				// becomes "Scene,Camera". If none of the five bits is set, type stays null and the
				// format prints nothing before the dash.
				type = type.Substring(0, type.Length - 1);
			}
			
			description = string.Format("{0} - {1}", type, name);

			// Panel indices follow the AddRange order, so index 3 is the spring panel
			// statusBarPanel3 and index 2 is statusBarPanel4.
			statusBar.Panels[3].Text = description;
			statusBar.Panels[0].Text = string.Format(
				"Local: [{0}; {1}; {2}]",
				link.transform.position.X, link.transform.position.Y, link.transform.position.Z);

			// Transforming the origin by the global matrix gives the node's position in world
			// space.
			Vector3 global = Vector3.TransformCoordinate(Vector3.Zero, link.transform.globalTransform);
			statusBar.Panels[1].Text = string.Format(
				"Global: [{0}; {1}; {2}]",
				global.X, global.Y, global.Z);

			m_engine.selectedObject = link;
		}

		private void sceneTree_DoubleClick(object sender, EventArgs e)
		{
			if (sceneTree.SelectedNode == null)
			{
				return;
			}

			Scene.Node node = sceneTree.SelectedNode.Tag as Scene.Node;
			if (node == null)
			{
				return;
			}

			// The camera target is the node's world position, computed the same way as the Global
			// readout.
			m_engine.Camera.target = Vector3.TransformCoordinate(Vector3.Zero,
					node.transform.globalTransform);
		}

		/// <summary>
		/// Panel 2 shows the picking ray's direction first (d) and its origin second (o).
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			// Show the picking ray in the status bar
			statusBar.Panels[2].Text = string.Format(
				"d [{0}; {1}; {2}] o [{3}; {4}; {5}]",
				m_engine.m_ray.Direction.X, m_engine.m_ray.Direction.Y, m_engine.m_ray.Direction.Z,
				m_engine.m_ray.Position.X, m_engine.m_ray.Position.Y, m_engine.m_ray.Position.Z);
		}
    }
}
