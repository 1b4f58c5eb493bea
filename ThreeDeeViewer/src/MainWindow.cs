/*
 * An editor plugin control that hosts an X3DEngine and gives the host its View menu. The engine is
 * created in OnInstanceCreated, which restores the grid and wireframe choices from user settings.
 * Files, or "open scene" and "open model" commands, load a node that is scaled to a fixed size and
 * named in the host's tab. Visibility changes pause and resume the engine, and disposal saves both
 * choices to settings before releasing the engine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SlimDX.Direct3D9;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E.ThreeDeeViewer.Graphics;
using GALRALIX.SOLVETOR;
using System.IO;
using SlimDX;
using Path = System.IO.Path;

namespace GALRALIX.X3E.ThreeDeeViewer
{
	internal class MainWindow : UserControl,
			IX3EditorDocumentPlugin, IX3EditorPlugin, IDisposable
	{
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem traceWindowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem wireframeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gridToolStripMenuItem;

		IX3Editor m_editor;
		X3DEngine m_engine;

		public MainWindow()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.traceWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wireframeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.viewToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(150, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.traceWindowToolStripMenuItem,
				this.wireframeToolStripMenuItem,
				this.gridToolStripMenuItem});
			this.viewToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
			this.viewToolStripMenuItem.Text = "&View";
			// 
			// traceWindowToolStripMenuItem
			// 
			this.traceWindowToolStripMenuItem.Name = "traceWindowToolStripMenuItem";
			this.traceWindowToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.traceWindowToolStripMenuItem.Text = "Trace Window";
			this.traceWindowToolStripMenuItem.Click += new System.EventHandler(this.traceWindowToolStripMenuItem_Click);
			// 
			// wireframeToolStripMenuItem
			// 
			this.wireframeToolStripMenuItem.CheckOnClick = true;
			this.wireframeToolStripMenuItem.Name = "wireframeToolStripMenuItem";
			this.wireframeToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.wireframeToolStripMenuItem.Text = "Wireframe";
			this.wireframeToolStripMenuItem.CheckedChanged += new System.EventHandler(this.wireframeToolStripMenuItem_CheckedChanged);
			// 
			// gridToolStripMenuItem
			// 
			this.gridToolStripMenuItem.CheckOnClick = true;
			this.gridToolStripMenuItem.Name = "gridToolStripMenuItem";
			this.gridToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.gridToolStripMenuItem.Text = "Grid";
			this.gridToolStripMenuItem.CheckedChanged += new System.EventHandler(this.gridToolStripMenuItem_CheckedChanged);
			// 
			// MainWindow
			// 
			this.Controls.Add(this.menuStrip1);
			this.Name = "MainWindow";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		protected override void Dispose(bool disposing)
		{
			// The explicit Dispose sets m_engine to null, so a second call skips it.
			if (disposing && m_engine != null)
				((IDisposable)this).Dispose(); // the host disposes the control, not the plugin
			base.Dispose(disposing);
		}

		#region IX3EditorPlugin Members

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			m_editor = editor;
			m_engine = new X3DEngine(this, m_editor);
			// Add menu
			editor.menu = menuStrip1;

			// These checks are then overwritten from settings. Setting Checked raises
			// CheckedChanged only when the value changes, which pushes the stored value into the
			// engine, so the engine ends up matching the settings; any nonzero stored value counts
			// as checked.
			gridToolStripMenuItem.Checked = m_engine.displayGrid;
			wireframeToolStripMenuItem.Checked =
					(m_engine.fillMode == SlimDX.Direct3D9.FillMode.WireFrame);

			gridToolStripMenuItem.Checked =
					(m_editor.settings.currentUserRoot.GetIntValue("DisplayGrid") == 0)
					? false : true;
			wireframeToolStripMenuItem.Checked =
					(m_editor.settings.currentUserRoot.GetIntValue("WireframeMode") == 0)
					? false : true;
		}

		void IX3EditorPlugin.OnClosing()
		{
		}

		#endregion
		#region IX3EditorDocumentPlugin Members

		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			// The using block closes the file once LoadFile returns.
			using (GALRALIX.X2Core.X2FD.File file = GALRALIX.X2Core.X2FD.File.Open(fileName))
			{
				Scene.Node node = m_engine.LoadFile(file);
				if (node == null)
				{
					MessageBox.Show("Error loading file. See Trace window for details.");
				}
				else
				{
					NormalizeNode(node);
					m_editor.caption = node.fileName;
					m_editor.tabName = Path.GetFileNameWithoutExtension(node.fileName);
				}
			}
		}

		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
			throw new NotSupportedException("Saving is not supported.");
		}

		#endregion
		/// <summary>
		/// Scales the node uniformly so that its largest bounding-box extent becomes 10000; for
		/// example, an extent of 50 gives a scale of 200. Bounds whose largest extent is 0 leave
		/// the scale unchanged, which avoids a division by zero.
		/// </summary>
		void NormalizeNode(Scene.Node s)
		{
			BoundingBox bounds = s.GetBounds();

			const float MAX_DIMENSION = 10000;
			Vector3 dimensions = bounds.Maximum - bounds.Minimum;
			float max = Math.Max(dimensions.X, Math.Max(dimensions.Y, dimensions.Z));
			if (max > 0)
				s.transform.scale = new Vector3((float)(MAX_DIMENSION / max));
		}

		void IDisposable.Dispose()
		{
			// Both values are read from the engine, so they are saved before it is released.
			m_editor.settings.currentUserRoot.SetValue("DisplayGrid", m_engine.displayGrid);
			m_editor.settings.currentUserRoot.SetValue("WireframeMode",
				   (m_engine.fillMode == SlimDX.Direct3D9.FillMode.WireFrame ? true : false));

			if (m_engine != null)
			{
				m_engine.Dispose();
			}
			m_engine = null;
		}

		private void traceWindowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The trace window is owned by the host's top-level form.
			new TraceWindow().Show((Form)(TopLevelControl));
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
			if (visible)
			{
				m_engine.Resume();
			}
			else
			{
				m_engine.Pause();
			}
		}

		object IX3EditorPlugin.OnCommand(string sender, string command, object[] args)
		{
			// The command must be exactly two words split on single spaces: "open", matched
			// case-insensitively, then "scene" or "model", matched case-sensitively. So "Open
			// model" works, while "open Model" and "open  model" throw. args[0] is converted to
			// the path string, and every path returns null.
			string[] parts = command.Split(' ');
			if (parts.Length != 2)
			{
				throw new ArgumentException("Expected 2 commands, got " + parts.Length);
			}
			if (string.Compare(parts[0], "open", true) != 0)
			{
				throw new ArgumentException("Unknown command " + parts[0]);
			}

			Scene.Node node;
			if (string.Compare(parts[1], "scene") == 0)
			{
				node = m_engine.LoadScene(args[0].ToString());
			}
			else if (string.Compare(parts[1], "model") == 0)
			{
				node = m_engine.LoadModel(args[0].ToString());
			}
			else
			{
				throw new ArgumentException("Unknown command " + parts[1]);
			}
			if (node == null)
			{
				MessageBox.Show("Error loading file. See Trace window for details.");
				return null;
			}

			NormalizeNode(node);
			// Here the tab is named from resourceName with its extension kept, unlike OpenFile.
			m_editor.tabName = Path.GetFileName(node.resourceName);

			return null;
		}

		private void wireframeToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			// Runs on user clicks through CheckOnClick and also on the Checked changes made in
			// OnInstanceCreated.
			m_engine.fillMode = (wireframeToolStripMenuItem.Checked ?
				SlimDX.Direct3D9.FillMode.WireFrame : SlimDX.Direct3D9.FillMode.Solid);
		}

		private void gridToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			m_engine.displayGrid = gridToolStripMenuItem.Checked;
		}
	}
}
