/*
 * Lets a user check a template against a file: the file is read with the chosen template and
 * everything that was read is shown as a tree. If reading fails, the error appears below the tree
 * and the last value read is selected. Opening a file first tries to pick a template
 * automatically, then Reload does the loading. Reload resets m_template and m_result before
 * loading, so after any failure SaveFile refuses to write. m_filling stops the combo box from
 * reloading while it is changed from code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GALRALIX.X2Core.Text;
using X2FD = GALRALIX.X2Core.X2FD;

namespace GALRALIX.X3E.TDebugger
{
	/// <summary>
	/// Shows the objects and values a template reads from a file as a tree; where the file does not fit the
	/// template, the error and the last value read.
	/// </summary>
	internal class MainWindow : UserControl, IX3EditorDocumentPlugin
	{
		ToolStripComboBox m_templates = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 200 };
		TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		TextBox m_message = new TextBox { Dock = DockStyle.Bottom, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Height = 90, Visible = false };
		IX3Editor m_editor;
		string m_fileName;
		Template m_template;
		FileLoader.Result m_result;
		/// <summary>
		/// True while the code itself changes the template list or selection, so
		/// SelectedIndexChanged does not start a Reload.
		/// </summary>
		bool m_filling;

		public MainWindow()
		{
			ToolStrip tools = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
			tools.Items.Add("Open...", null, delegate { ShowOpenDialog(); });
			tools.Items.Add(new ToolStripLabel("Template:"));
			tools.Items.Add(m_templates);
			// The template list is read from disk again each time the drop-down opens, so new
			// template files show up.
			m_templates.DropDown += delegate { FillTemplates(); };
			m_templates.SelectedIndexChanged += delegate { if (!m_filling) Reload(); };
			Controls.Add(m_tree);
			Controls.Add(m_message);
			Controls.Add(tools);
		}

		string templateFolder
		{
			get { return m_editor.settings.currentUserRoot.GetStringValue(SettingsPage.TEMPLATE_FOLDER); }
		}

		void ShowMessage(string text)
		{
			m_message.Text = text != null ? text.Replace("\r", "").Replace("\n", Environment.NewLine) : null;
			m_message.Visible = text != null;
		}

		void FillTemplates()
		{
			object selected = m_templates.SelectedItem;
			m_filling = true;
			m_templates.Items.Clear();
			if (Directory.Exists(templateFolder))
			{
				string[] files = Directory.GetFiles(templateFolder);
				// Sorted ordinally, ignoring case, so the list order does not depend on the
				// culture.
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
					m_templates.Items.Add(Path.GetFileName(file));
			}
			// Restores the previous selection after the list is refilled.
			m_templates.SelectedItem = selected;
			m_filling = false;
			if (m_templates.Items.Count == 0)
				ShowMessage(string.Format("There are no templates in '{0}'. Choose the template folder in Tools > Configuration > Plugins > TDebugger.", templateFolder));
		}

		/// <summary>The first template whose objectName is part of the file name, or null.</summary>
		string FindTemplate(string fileName)
		{
			foreach (string name in m_templates.Items)
			{
				// A template that fails to load is skipped, so the next one can still match.
				try
				{
					Template tpl = TemplateParser.Load(Path.Combine(templateFolder, name));
					// For example, the objectName "abc" matches the file name "myabc.txt".
					if (!string.IsNullOrEmpty(tpl.objectName) && Path.GetFileName(fileName).IndexOf(tpl.objectName, StringComparison.OrdinalIgnoreCase) >= 0)
						return name;
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		/// <summary>Loads the file with the chosen template and shows what was read.</summary>
		void Reload()
		{
			m_tree.Nodes.Clear();
			m_template = null;
			m_result = new FileLoader.Result();
			if (m_templates.Items.Count > 0)
				ShowMessage(null);	// else FillTemplates told that there are none
			if (m_fileName == null || m_templates.SelectedItem == null)
			{
				if (m_fileName != null && m_templates.Items.Count > 0)
					ShowMessage("Choose a template.");
				return;
			}
			try
			{
				m_template = TemplateParser.Load(Path.Combine(templateFolder, (string)m_templates.SelectedItem));
				m_result = FileLoader.Load(m_fileName, m_template);
			}
			catch (Exception e)
			{
				// m_template is still null if the template itself failed to load, which tells the
				// two causes of failure apart.
				ShowMessage(string.Format("Error loading {0}:\n\n{1}", m_template == null ? "the template" : m_fileName, e.Message));
				return;
			}
			m_tree.BeginUpdate();
			TreeNode last = AddNodes(m_tree.Nodes, m_result.obj);
			m_tree.Nodes[0].Expand();
			m_tree.EndUpdate();
			if (m_result.exception != null)
			{
				ShowMessage(m_result.exception.Message);
				// The last node selected is where reading stopped.
				m_tree.SelectedNode = last;
			}
		}

		/// <summary>Adds the object and its values; returns the last node added.</summary>
		static TreeNode AddNodes(TreeNodeCollection nodes, Object obj)
		{
			// Shows each object as "description [index]", or "<unnamed> [index]" when it has no
			// description.
			TreeNode node = nodes.Add(string.Format("{0} [{1}]", obj.description ?? "<unnamed>", obj.index));
			TreeNode last = node;
			foreach (IInstance i in obj)
			{
				Value v = i as Value;
				if (v != null)
					last = node.Nodes.Add(string.Format(CultureInfo.InvariantCulture, "{0} = {1} ({2})", v.debugName ?? "#" + v.index, v.value, v.value.GetType().Name));
				else
					last = AddNodes(node.Nodes, (Object)i);
			}
			return last;
		}

		void ShowOpenDialog()
		{
			X2FileDialog dialog = new X2FileDialog { mode = X2FileDialog.Mode.open, fileName = m_fileName, filter = "T files (*.txt;*.pck)|*.txt;*.pck|All files (*.*)|*.*" };
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			((IX3EditorDocumentPlugin)this).OpenFile(dialog.fileName);
			// The file is loaded first, then the editor is told which file this document now
			// holds.
			m_editor.SetOpenedFile(dialog.fileName, true);
		}

		void SetFileName(string fileName)
		{
			m_fileName = fileName;
			m_editor.tabName = Path.GetFileName(fileName);
			m_editor.caption = fileName;
			// The document counts as unchanged right after a file is opened or saved.
			m_editor.dirty = false;
		}

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			m_editor = editor;
			editor.tabIcon = Properties.Resources.beatle;
			FillTemplates();
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
		}

		void IX3EditorPlugin.OnClosing()
		{
		}

		object IX3EditorPlugin.OnCommand(string senderID, string command, object[] args)
		{
			return null;
		}

		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			SetFileName(fileName);
			// The template list is read again first, so FindTemplate sees the current files.
			FillTemplates();
			m_filling = true;
			// If no template name fits, the previous choice is kept. m_filling is set so that only
			// the Reload below loads the file.
			m_templates.SelectedItem = FindTemplate(fileName) ?? m_templates.SelectedItem;
			m_filling = false;
			Reload();
		}

		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
			if (m_result.obj == null || m_result.exception != null)
				throw new ApplicationException("Only a file that loaded completely with a template can be saved.");
			// filterIndex -1 keeps the existing file's compression. Otherwise only a .pck
			// extension gets the configured compression.
			X2FD.FileType type = filterIndex == -1 ? X2FD.File.GetCompression(fileName) : X2FD.FileType.None;
			if (type == X2FD.FileType.None && string.Compare(Path.GetExtension(fileName), ".pck", true) == 0)
				type = m_editor.settings.compressionType;
			using (X2FD.File file = X2FD.File.OpenConvert(fileName, X2FD.CreateDisposition.Override, type))
			using (FileWriter writer = new FileWriter())
				writer.Write(file, m_result.obj, (m_template.parseFlags & Tokenizer.ParseFlags.slash) != 0 ? "// Created with TDebugger" + Environment.NewLine : null);
			SetFileName(fileName);
		}
	}
}
