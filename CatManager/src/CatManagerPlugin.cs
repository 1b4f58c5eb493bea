using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;

using Exception = System.Exception;
using FileInfo = GALRALIX.X2Core.X2FD.FileInfo;
using Path = System.IO.Path;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("X3Editor2.Tests")]

namespace GALRALIX.X3E.CatManager
{
	/// <summary>
	/// Registers the Cat Manager: it opens catalogs (.cat); started from the menu it browses the game's file system.
	/// </summary>
	public class CatManagerDescriptor : IX3EditorPluginDescriptor
	{
		void IX3EditorPluginDescriptor.Register(IX3PluginRegistration registration)
		{
			registration.pluginID = "CatManager";
			registration.pluginName = "Cat Manager";
			registration.pluginDescription = "Browses and edits game catalogs (.cat/.dat) and the game's file system, and manages mods.";
			registration.features = PluginFeatures.open | PluginFeatures.menuInvoke;
			registration.pluginIcon = Properties.Resources.CatManager;
			registration.supportedFiles.Add(new SupportedFileType("Catalog files", ".cat"));
		}

		IX3EditorPlugin IX3EditorPluginDescriptor.CreatePlugin()
		{
			return new CatManagerPlugin();
		}
	}

	/// <summary>
	/// The plugin window: the mod list beside the catalog browser, a toolbar and a status bar.
	/// </summary>
	internal class CatManagerPlugin : UserControl, IX3EditorDocumentPlugin, IX3CatManager
	{
		const string CATALOG_FILTER = "Catalog files (*.cat)|*.cat";

		IX3Editor m_editor;
		Settings.Settings m_settings;
		CatMan m_catMan = new CatMan { Dock = DockStyle.Fill };
		ModMan.ModMan m_modMan = new ModMan.ModMan { Dock = DockStyle.Fill };
		SplitContainer m_split = new SplitContainer { Size = new Size(800, 600), SplitterDistance = 180, Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
		ToolStrip m_toolbar = new ToolStrip();
		StatusStrip m_statusbar = new StatusStrip();
		ToolStripStatusLabel m_status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
		ToolStripButton m_addButton;

		public CatManagerPlugin()
		{
			m_split.Panel1.Controls.Add(m_modMan);
			m_split.Panel2.Controls.Add(m_catMan);
			Controls.Add(m_split);
			m_statusbar.Items.Add(m_status);
			m_catMan.SelectedNodeChanged += OnSelectedNodeChanged;
		}

		void OpenFileSystem(Hfs fs, string name)
		{
			m_catMan.OpenFileSystem(fs);
			m_addButton.Enabled = (fs.constraints & HfsConstraints.readOnlyMask) == 0;
			m_editor.tabName = name;
		}

		void CreateToolbar()
		{
			Size size = m_editor.settings.iconSizeToolbar;
			AddButton("New catalog", Resources.NewCatalog.ToImage(size), NewCatalog);
			AddButton("Open catalog", Resources.OpenCatalog.ToImage(size), delegate
			{
				using(OpenFileDialog dlg = new OpenFileDialog { Filter = CATALOG_FILTER })
					if(dlg.ShowDialog(this) == DialogResult.OK)
						OpenCatalog(dlg.FileName);
			});
			m_toolbar.Items.Add(new ToolStripSeparator());
			m_addButton = AddButton("Add files", Resources.AddToCatalog.ToImage(size), delegate
			{
				using(OpenFileDialog dlg = new OpenFileDialog { Multiselect = true, Title = "Add files" })
					if(dlg.ShowDialog(this) == DialogResult.OK)
						m_catMan.AddFilesToCatalog(dlg.FileNames, true);
			});
			AddButton("Extract files", Resources.ExtractFromCatalog.ToImage(size), delegate { m_catMan.ExtractFiles(); });
			m_toolbar.Items.Add(new ToolStripSeparator());
			ToolStripButton mods = AddButton("Mods", null, delegate { });
			mods.CheckOnClick = true;
			mods.Checked = !m_split.Panel1Collapsed;
			mods.CheckedChanged += delegate { m_split.Panel1Collapsed = !(m_settings.modPanelVisible = mods.Checked); };
		}

		ToolStripButton AddButton(string text, Image image, EventHandler handler)
		{
			ToolStripButton button = new ToolStripButton(text, image);
			button.DisplayStyle = image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
			button.Click += delegate(object sender, EventArgs e)
			{
				try
				{
					handler(sender, e);
				}
				catch(Exception ex)
				{
					MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			};
			m_toolbar.Items.Add(button);
			return button;
		}

		void NewCatalog(object sender, EventArgs e)
		{
			using(SaveFileDialog dlg = new SaveFileDialog { Filter = CATALOG_FILTER, OverwritePrompt = false, InitialDirectory = m_editor.settings.dataPath })
				if(dlg.ShowDialog(this) == DialogResult.OK)
					OpenCatalog(CreateCatalog(dlg.FileName));
		}

		void OnSelectedNodeChanged(object sender, HfsNode node)
		{
			HfsFile file = node as HfsFile;
			if(file == null)
			{
				m_status.Text = node != null ? string.Format("{0}: {1} items", node.name, ((HfsDirectory)node).count) : "";
				return;
			}
			try
			{
				FileInfo info = file.GetFileInfo();
				m_status.Text = string.Format("{0}: {1}", file.name, FileSize.ToString(info.size));
				if(m_settings.showDetailedFileInfo)
					m_status.Text += string.Format(", stored {0} ({1}), modified {2}", FileSize.ToString(info.physicalSize), file.compression, info.GetModificationTime());
			}
			catch(Exception ex)
			{
				m_status.Text = ex.Message;
			}
		}

		#region IX3CatManager

		public event Action<string> catalogCreated
		{
			add { EventThrower.catalogCreated += value; }
			remove { EventThrower.catalogCreated -= value; }
		}

		public event Action<string> catalogDeleted
		{
			add { EventThrower.catalogDeleted += value; }
			remove { EventThrower.catalogDeleted -= value; }
		}

		public IX3Editor editor
		{
			get { return m_editor; }
		}

		/// <summary>
		/// Creates an empty catalog (.cat and .dat) and returns its name.
		/// </summary>
		public string CreateCatalog(string fileName)
		{
			if(System.IO.File.Exists(fileName))
				throw new IOException(string.Format("Catalog '{0}' already exists.", fileName));
			Catalog.Open(fileName, CreateDisposition.createNew).Close();
			EventThrower.OnCatalogCreated(fileName);
			return fileName;
		}

		public void OpenCatalog(string fileName)
		{
			m_editor.OpenFile(fileName, m_editor.plugin.pluginID);
		}

		/// <summary>
		/// Deletes a catalog's .cat and .dat files.
		/// </summary>
		public void DeleteCatalog(string fileName)
		{
			System.IO.File.Delete(Path.ChangeExtension(fileName, ".dat"));
			System.IO.File.Delete(fileName);
			EventThrower.OnCatalogDeleted(fileName);
		}

		#endregion
		#region IX3EditorDocumentPlugin

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			m_editor = editor;
			m_settings = new Settings.Settings(editor);
			editor.tabIcon = Properties.Resources.CatManager;
			m_catMan.Init(editor);
			m_modMan.Init(this);
			m_split.Panel1Collapsed = !m_settings.modPanelVisible;
			CreateToolbar();
			if(reason != CreateReason.openFile)
				OpenFileSystem(editor.fileSystem, "Game file system");
			editor.toolbar = m_toolbar;
			editor.statusbar = m_statusbar;
		}

		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			OpenFileSystem(HfsBuilder.CreateFromCatalog(fileName), Path.GetFileName(fileName));
		}

		/// <summary>
		/// Nothing to save: every change is written to the catalog at once.
		/// </summary>
		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
			if(visible)
				m_catMan.SelectNextControl(null, true, true, true, false); // the file list gets the keys (Ctrl+C, Ctrl+V), not the tab strip
		}

		void IX3EditorPlugin.OnClosing()
		{
			m_catMan.Term();
		}

		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			return null;
		}

		#endregion
	}
}
