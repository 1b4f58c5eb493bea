/*
 * Hosts one effect-related file in the editor: the object list on the left, and on the right the
 * first of ParticleView, EffectView and DummyView that accepts the file. OpenFile picks the view,
 * lets it load the file into the shared ObjectList and fills the list. From then on the list and
 * the view work on the same object instances. New, copy, paste and delete change that list, tell
 * the view when it has to know, and mark the document dirty. The view in turn reports edits
 * through IPluginAmbient.ObjectChanged so the rows stay current. Until a file is opened m_view is
 * null, so the menu and the key handler refuse to act.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core.X2FD;
using File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;
using Exception = System.Exception;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("X3Editor2.Tests")]

namespace GALRALIX.X3E.EffectEditor
{
	/// <summary>
	/// Document window: the object list of the file on the left, the view that knows the file on the right.
	/// </summary>
	internal class MainWindow : UserControl, IX3EditorDocumentPlugin, IPluginAmbient
	{
		/// <summary>
		/// Tried in this order; the first view whose CanOpenFile accepts the file wins.
		/// </summary>
		private static readonly Type[] VIEWS = { typeof(ParticleView), typeof(EffectView), typeof(DummyView) };

		private IX3Editor m_editor;
		private IPlugin m_view;
		private ObjectList m_objects;
		private GetObjectGroupHandler m_getGroup;
		private SplitContainer m_splitter = new SplitContainer();
		private ListView objectView = new ListView();
		private ToolStripMenuItem copyItem, pasteItem, deleteItem;

		public MainWindow()
		{
			Size iconSize = new Size(16, 16);
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.Items.Add(new ToolStripMenuItem("New", Resources.NewDocument.ToImage(iconSize), delegate { NewObject(); }) { ShortcutKeyDisplayString = "Ins" });
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(copyItem = new ToolStripMenuItem("Copy", Resources.Copy.ToImage(iconSize), delegate { CopyObject(); }) { ShortcutKeyDisplayString = "Ctrl+C" });
			menu.Items.Add(pasteItem = new ToolStripMenuItem("Paste", Resources.Paste.ToImage(iconSize), delegate { PasteObject(); }) { ShortcutKeyDisplayString = "Ctrl+V" });
			menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add(deleteItem = new ToolStripMenuItem("Delete", Resources.Delete.ToImage(iconSize), delegate { DeleteObject(); }) { ShortcutKeyDisplayString = "Del" });
			menu.Opening += delegate(object sender, System.ComponentModel.CancelEventArgs e)
			{
				// The assignment sets Cancel and tests it in one step, so the menu is not shown at
				// all before a file is open.
				if (e.Cancel = m_view == null)	// a new window holds no file: nothing to edit
					return;
				copyItem.Enabled = deleteItem.Enabled = selectedObject != null;
				// Paste is offered only if the view accepts the current clipboard object, which
				// may come from another document.
				pasteItem.Enabled = m_view.CanPasteObject(m_editor.clipboard.GetObject());
			};

			objectView.View = View.Details;
			objectView.FullRowSelect = true;
			objectView.HideSelection = false;
			objectView.MultiSelect = false;
			objectView.Dock = DockStyle.Fill;
			objectView.Columns.Add("#", 35);
			objectView.Columns.Add("Name", 150);
			objectView.ContextMenuStrip = menu;
			objectView.ItemSelectionChanged += delegate(object sender, ListViewItemSelectionChangedEventArgs e)
			{
				if (e.IsSelected)
					m_view.OnObjectSelected(e.Item.Tag);
			};
			objectView.KeyDown += objectView_KeyDown;

			m_splitter.Size = new Size(800, 500);
			m_splitter.Dock = DockStyle.Fill;
			m_splitter.FixedPanel = FixedPanel.Panel1;
			m_splitter.SplitterDistance = 200;
			m_splitter.Panel1.Controls.Add(objectView);
			Controls.Add(m_splitter);
		}

		#region IX3EditorDocumentPlugin

		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason)
		{
			m_editor = editor;
		}

		/// <summary>
		/// Each rejected view is disposed at once; only the chosen one is kept and docked. Init
		/// must run before Open so the view already has this window as its ambient while it loads.
		/// </summary>
		void IX3EditorDocumentPlugin.OpenFile(string fileName)
		{
			foreach (Type type in VIEWS)
			{
				IPlugin view = (IPlugin)Activator.CreateInstance(type);
				if (view.CanOpenFile(fileName))
				{
					m_view = view;
					break;
				}
				((Control)view).Dispose();
			}
			if (m_view == null)
				throw new DocumentNotSupportedException(string.Format("File {0} is not supported.", Path.GetFileName(fileName)));

			m_view.Init(this);
			m_objects = m_view.Open(fileName);
			UiInfo ui = m_view.GetUIInfo();
			// Without a group callback the rows stay ungrouped, because UpdateItem then skips
			// grouping.
			m_getGroup = ui == null ? null : ui.getObjectGroupCallback;

			Control c = (Control)m_view;
			c.Dock = DockStyle.Fill;
			m_splitter.Panel2.Controls.Add(c);
			// Passing null selects the first row, if there is one.
			ShowObjects(null);
			UpdateCaption(fileName);
		}

		/// <summary>
		/// filterIndex -1 means a plain Save, so the existing file's compression is kept.
		/// Otherwise, or when that compression is None, the first filter uses the configured
		/// compression and any other filter uses FileType.X2.
		/// </summary>
		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex)
		{
			FileType type = FileType.None;
			if (filterIndex == -1)
				type = File.GetCompression(fileName);
			if (type == FileType.None)
				type = filterIndex == 1 ? m_editor.settings.compressionType : FileType.X2;

			using (File outFile = File.OpenConvert(fileName, CreateDisposition.Override, type))
			{
				try
				{
					m_view.SaveFile(outFile);
					// Truncates the file to what SaveFile wrote, so no bytes remain past that
					// point.
					outFile.SetLength(outFile.Position);
					UpdateCaption(fileName);
					// Reached only when writing succeeds; after an error the message is shown and
					// the document stays dirty.
					m_editor.dirty = false;
				}
				catch (Exception ex)
				{
					MessageBox.Show(string.Format("Error saving file {0}:\n\n{1}", fileName, ex.Message));
				}
			}
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible)
		{
		}

		void IX3EditorPlugin.OnClosing()
		{
		}

		object IX3EditorPlugin.OnCommand(string sender, string command, object[] args)
		{
			return null;
		}

		#endregion

		#region IPluginAmbient

		IX3Editor IPluginAmbient.editor
		{
			get { return m_editor; }
		}

		void IPluginAmbient.ObjectChanged(object obj)
		{
			// Rows are matched by reference, not by equality.
			foreach (ListViewItem item in objectView.Items)
			{
				if (item.Tag == obj)
					UpdateItem(item);
			}
			if (obj == selectedObject)
				m_view.OnObjectSelected(obj);
		}

		#endregion

		private void UpdateCaption(string fileName)
		{
			m_editor.tabName = Path.GetFileName(fileName);
			m_editor.caption = fileName;
		}

		private object selectedObject
		{
			get { return objectView.SelectedItems.Count > 0 ? objectView.SelectedItems[0].Tag : null; }
		}

		/// <summary>
		/// Rebuilds every row from m_objects and selects select, or the first row when select is
		/// null. If select is not in the list, no row ends up selected. The view is hidden while
		/// the list is empty.
		/// </summary>
		private void ShowObjects(object select)
		{
			objectView.BeginUpdate();
			objectView.Items.Clear();
			objectView.Groups.Clear();
			for (int i = 0; i < m_objects.Count; i++)
			{
				bool numbered = (m_objects.flags & ObjectList.Flags.autoIndex) != 0;
				// With autoIndex the first column shows the 1-based position (1, 2, 3, …); without
				// it the column is left empty.
				ListViewItem item = new ListViewItem(numbered ? (i + 1).ToString() : null);
				item.Tag = m_objects[i];
				item.SubItems.Add("");
				objectView.Items.Add(item);
				UpdateItem(item);
			}
			objectView.EndUpdate();

			((Control)m_view).Visible = m_objects.Count > 0;
			foreach (ListViewItem item in objectView.Items)
			{
				if (select == null || item.Tag == select)
				{
					item.Selected = item.Focused = true;
					item.EnsureVisible();
					break;
				}
			}
		}

		private void UpdateItem(ListViewItem item)
		{
			// The name column shows the object's ToString, which for a ListObject is its name.
			item.SubItems[1].Text = Convert.ToString(item.Tag);
			if (m_getGroup != null)
			{
				string group = m_getGroup(item.Tag) ?? "";
				// Groups are keyed by their text. A null group becomes the empty-named group,
				// which is created the first time it is needed.
				item.Group = objectView.Groups[group] ?? objectView.Groups.Add(group, group);
			}
		}

		private int insertPosition
		{
			// Inserts directly after the selected object, or at the end if nothing is selected.
			// For example, with three objects and the second one selected, IndexOf gives 1, so the
			// new object goes to position 2, before the third.
			get { return selectedObject == null ? m_objects.Count : m_objects.IndexOf(selectedObject) + 1; }
		}

		private void InsertObject(object o, int where)
		{
			m_objects.Insert(where, o);
			ShowObjects(o);
			m_editor.dirty = true;
		}

		private void NewObject()
		{
			int where = insertPosition;
			InsertObject(m_view.CreateNewObject(where), where);
		}

		private void DeleteObject()
		{
			object o = selectedObject;
			if (o == null || MessageBox.Show(this, "Do you really want to delete the selected object?", m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			int index = m_objects.IndexOf(o);
			// The view is told about the deletion before the object leaves the list.
			m_view.DeleteObject(o);
			m_objects.Remove(o);
			// Keeps the same position selected, or the new last object. For example, deleting the
			// third of three objects gives Count 2 and Min(2, 1) = 1, so the new last object is
			// selected.
			ShowObjects(m_objects.Count == 0 ? null : m_objects[Math.Min(index, m_objects.Count - 1)]);
			m_editor.dirty = true;
		}

		private void CopyObject()
		{
			if (selectedObject != null)
				m_editor.clipboard.SetObject(((ICloneable)selectedObject).Clone());
		}

		private void PasteObject()
		{
			object o = m_editor.clipboard.GetObject();
			if (!m_view.CanPasteObject(o))
				return;

			// The clipboard object is cloned once more, so each paste inserts its own instance and
			// the clipboard copy is never part of a document.
			o = ((ICloneable)o).Clone();
			int where = insertPosition;
			m_view.PasteObject(o, where);
			InsertObject(o, where);
		}

		private void objectView_KeyDown(object sender, KeyEventArgs e)
		{
			if (m_view == null)
				return;
			// KeyData is compared exactly, so for example Ctrl+Shift+C does not copy.
			if (e.KeyData == Keys.Insert)
				NewObject();
			else if (e.KeyData == Keys.Delete)
				DeleteObject();
			else if (e.KeyData == (Keys.Control | Keys.C))
				CopyObject();
			else if (e.KeyData == (Keys.Control | Keys.V))
				PasteObject();
		}
	}
}
