/*
 * Hosts one tabular object file inside the editor: a view chosen from a fixed set of descriptors
 * loads the file into an object list, and this control shows that list in a sortable, groupable,
 * filterable list view beside the view's own editor panel. OpenFile builds the view, loads
 * m_objects through it, sets up the grouping menu, restores per-view UI state and then rebuilds
 * the list with ShowObjects. Each list item carries its object in Tag, and selecting an item goes
 * through the selectedObject setter, which updates the caption and tells the view. New, paste and
 * delete ask the view first, then change m_objects, the list and the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GALRALIX.UI;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X3E.TFileEditor.Properties;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.UI;
using File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;
using Exception = System.Exception;

namespace GALRALIX.X3E.TFileEditor {
	internal partial class MainWindow : UserControl, IX3EditorDocumentPlugin {
		private IX3Editor m_editor;
		/// <summary>
		/// Objects in file order; replaced by the list the view returns from LoadFile. Insert
		/// positions and the numbers in the first list column are positions in this list.
		/// </summary>
		private TObjectList<TObject> m_objects;
		/// <summary>
		/// Set by OpenFile. Only OnClosing checks it for null; the other members expect a file to
		/// have been opened.
		/// </summary>
		private ITFileViewInstance currentView = null;
		private List<ITFileViewDescriptor> m_pluginDescriptors = new List<ITFileViewDescriptor>();

		/// <summary>
		/// Instantiated in this order by the constructor, and CreatePluginInstance takes the first
		/// descriptor whose CanLoadFile accepts the file, so the order decides which view wins when
		/// several accept. Each type needs a parameterless constructor for
		/// Activator.CreateInstance.
		/// </summary>
		private static Type[] PLUGINS = { 
			typeof(GALRALIX.X3E.TFileEditor.WareViewDecriptor), typeof(GALRALIX.X3E.TFileEditor.Ships.ShipViewDecriptor), 
			typeof(GALRALIX.X3E.TFileEditor.LaserViewDecriptor), typeof(GALRALIX.X3E.TFileEditor.CockpitViewDescriptor), 
			typeof(GALRALIX.X3E.TFileEditor.BackgroundViewDescriptor), typeof(GALRALIX.X3E.TFileEditor.MissileViewDescriptor), 
			typeof(GALRALIX.X3E.TFileEditor.BulletViewDescriptor), typeof(GALRALIX.X3E.TFileEditor.ShieldViewDecriptor), 
			typeof(GALRALIX.X3E.TFileEditor.FactoryViewDecriptor), typeof(GALRALIX.X3E.TFileEditor.DockViewDecriptor), 
			typeof(GALRALIX.X3E.TFileEditor.SpecialViewDecriptor), typeof(GALRALIX.X3E.TFileEditor.WreckViewDecriptor)
		};
		
		/// <summary>
		/// True only while the find panel (Panel2 of leftSplitter) is expanded; ShowObjects applies
		/// m_filter only then.
		/// </summary>
		private bool filterActive { get { return !leftSplitter.Panel2Collapsed; } }

		private TObject m_selectedObject;
		/// <summary>
		/// The setter calls ShowObject even when the value is unchanged, which ObjectChanged relies
		/// on to refresh the caption and notify the view again.
		/// </summary>
		private TObject selectedObject {
			get { return m_selectedObject; }
			set { m_selectedObject = value; ShowObject(value); }
		}
		/// <summary>
		/// An empty or null id means no grouping. The "None" menu entry carries the literal id
		/// "null", which is passed to the view like any other grouping id.
		/// </summary>
		private GroupingInfo m_currentGroupingInfo;
		private ITFileFilter m_filter;

		/// <summary>
		/// Throws ArgumentException if a listed type does not implement ITFileViewDescriptor. The
		/// find panel starts collapsed, so filterActive is false until ShowFind.
		/// </summary>
		public MainWindow() {
			InitializeComponent();

			objectView.comparerObject = new Comparer();

			foreach (Type type in PLUGINS) {
				if (!typeof(ITFileViewDescriptor).IsAssignableFrom(type)) {
					throw new ArgumentException(string.Format("View {0} does not support interface {1}.", type.FullName, typeof(ITFileViewDescriptor).FullName));
				}
				ITFileViewDescriptor desc = (ITFileViewDescriptor)Activator.CreateInstance(type);
				m_pluginDescriptors.Add(desc);
			}
			leftSplitter.Panel2Collapsed = true;
			AssignIcons();
		}

		/// <summary>
		/// Gives the host this control's menu and status bar, and creates an empty list so members
		/// reading m_objects work before a file is loaded.
		/// </summary>
		void IX3EditorPlugin.OnInstanceCreated(IX3Editor editor, CreateReason reason) {
			m_editor = editor;
			editor.tabIcon = Properties.Resources.TEditor_document;
			editor.menu = mainMenu;
			editor.statusbar = statusBar;

			m_objects = new TObjectList<TObject>();
		}

		/// <summary>
		/// The view must be a Control because it is docked into panel1; it gets a PluginAmbient for
		/// its settings key and host callbacks. Returns null when no descriptor accepts the file.
		/// </summary>
		private ITFileViewInstance CreatePluginInstance(string fileName) {
			ITFileViewInstance plugin = null;
			foreach (ITFileViewDescriptor desc in m_pluginDescriptors) {
				if (desc.CanLoadFile(fileName)) {
					plugin = desc.CreateInstance();
					if (!typeof(Control).IsAssignableFrom(plugin.GetType())) {
						throw new ArgumentException(string.Format("View {0} is not derived from {1}.", plugin.GetType().FullName, typeof(Control).FullName));
					}
					
					Control c = (Control)(object)plugin;
					panel1.Controls.Add(c);
					c.Dock = DockStyle.Fill;

					plugin.OnCreated(new PluginAmbient(this, plugin));
					break;
				}
			}
			return plugin;
		}

		private SettingsKey OpenPluginStateKey(ITFileViewInstance plugin) {
			// The "_State" suffix keeps this window's state apart from the view's own key, which
			// PluginAmbient creates under the bare type name.
			return m_editor.settings.currentUserRoot.CreateSubKey(string.Format("{0}_State", plugin.GetType().Name));
		}

		private void LoadPluginState(ITFileViewInstance plugin) {
			SettingsKey key = OpenPluginStateKey(plugin);
			// A missing value is not "id", so names are shown by default. Changing the radio
			// buttons here can raise Filter_Clicked and rebuild the list.
			rbShowID.Checked = (key.GetStringValue("NameSelector") == "id");
			rbShowName.Checked = !rbShowID.Checked;
			// Falls back to the current distance when nothing was saved.
			mainSplitter.SplitterDistance = key.GetIntValue("SplitterDistance", mainSplitter.SplitterDistance);
			m_currentGroupingInfo.id = key.GetStringValue("GroupBy");
			key.Close();
		}

		private void SavePluginState(ITFileViewInstance plugin) {
			SettingsKey key = OpenPluginStateKey(plugin);
			key.SetValue("NameSelector", rbShowID.Checked ? "id" : "name");
			key.SetValue("SplitterDistance", mainSplitter.SplitterDistance);
			key.SetValue("GroupBy", m_currentGroupingInfo.id);
			key.Close();
		}

		void IX3EditorDocumentPlugin.OpenFile(string fileName) {
			// The view is created before reading because LoadFile produces the object list;
			// grouping and state setup follow, and ShowObjects runs last once all are in place.
			currentView = CreatePluginInstance(fileName);
			if (currentView == null) {
				throw new DocumentNotSupportedException(string.Format("File {0} is not supported.", Path.GetFileNameWithoutExtension(fileName)));
			}
			using (Stream file = File.Open(fileName)) {
				m_objects = currentView.LoadFile(fileName, file);
			}

			SetupPlugin(currentView);
			UpdateCaption(fileName);
			ShowObjects();
		}

		private void SetupPlugin(ITFileViewInstance plugin) {
			List<GroupingInfo> groupings = plugin.GetGroupingInfo();
			if (groupings == null) {
				groupings = new List<GroupingInfo>();
			}
			// A null grouping list is treated as empty, so "None" is always the first menu entry.
			groupings.Insert(0, new GroupingInfo("null", "None"));
			EventHandler itemClick = new EventHandler(GroupingItemClick);
			foreach (GroupingInfo g in groupings) {
				ToolStripMenuItem i = new ToolStripMenuItem(g.name, null, itemClick);
				// The Tag carries the grouping so GroupingItemClick and the check loop in
				// ShowObjects can read it back.
				i.Tag = g;
				groupByToolStripMenuItem.DropDownItems.Add(i);
			}

			LoadPluginState(plugin);
			// Without a saved grouping, the first grouping flagged isDefault is used; if none is
			// flagged the id stays empty and nothing is grouped.
			if (string.IsNullOrEmpty(m_currentGroupingInfo.id)) {
				GroupingInfo default_ = groupings.Find(g => g.isDefault);
				if (!string.IsNullOrEmpty(default_.id)) {
					m_currentGroupingInfo = default_;
				}
			}
		}

		private void GroupingItemClick(object sender, EventArgs a) {
			ToolStripMenuItem i = (ToolStripMenuItem)sender;
			m_currentGroupingInfo = (GroupingInfo)i.Tag;
			// Rebuilds while keeping the focused object selected.
			ShowObjects(true);
		}

		private void UpdateCaption(string fileName) {
			m_editor.tabName = Path.GetFileName(fileName);
			// For example "dir\TShips.txt" at version 3 gives tab "TShips.txt" and caption
			// "dir\TShips.txt (Ver. 3)".
			m_editor.caption = string.Format("{0} (Ver. {1})", fileName, m_objects.version);
		}

		void IX3EditorDocumentPlugin.SaveFile(string fileName, int filterIndex) {
			FileType type = FileType.None;
			// A filterIndex of -1 detects compression from the existing file; if that yields None,
			// or another index was given, index 1 uses the configured compression type and any
			// other index, e.g. 2, uses FileType.X2.
			if (filterIndex == -1) {
				type = File.GetCompression(fileName);
			}
			if (type == FileType.None) {
				type = filterIndex == 1 ? m_editor.settings.compressionType : FileType.X2;
			}

			using (File outFile = File.OpenConvert(fileName, CreateDisposition.Override, type)) {
				try {
					currentView.SaveFile(fileName, outFile);
					// Truncates at the written end so bytes from a longer previous file do not
					// remain.
					outFile.SetLength(outFile.Position);
					UpdateCaption(fileName);
					m_editor.dirty = false;
				} catch (Exception ex) {
					// On failure the error is only shown and the dirty flag stays set; exceptions
					// from OpenConvert itself are not caught here.
					MessageBox.Show(string.Format("Error saving file {0}:\n\n{1}", fileName, ex.Message));
				}
			}
		}

		void IX3EditorPlugin.OnVisibilityChanged(bool visible) {
		}

		void IX3EditorPlugin.OnClosing() {
			if (currentView != null) {
				SavePluginState(currentView);
			}
		}

		object IX3EditorPlugin.OnCommand(string sender, string comand, object[] args) {
			return null;
		}

		private void ShowObjects() {
			ShowObjects(false);
		}

		private void ShowObjects(bool keepSelection) {
			TObject currentObj = null;
			// Remembers the focused object so it can be reselected after the rebuild, if it is
			// still listed.
			if (keepSelection && objectView.FocusedItem != null) {
				currentObj = (TObject)objectView.FocusedItem.Tag;
			}

			objectView.Columns[1].Text = rbShowName.Checked ? "Name" : "ID";
			if (m_filter != null) {
				m_filter.settings = rbShowName.Checked ? FilterSettings.name : FilterSettings.id;
			}

			objectView.BeginUpdate();
			objectView.Items.Clear();
			objectView.Groups.Clear();

			string groupBy = string.IsNullOrEmpty(m_currentGroupingInfo.id) ? null : m_currentGroupingInfo.id;
			// Groups are created before the items so UpdateItem can look them up by name;
			// duplicates are skipped and null group names get no group.
			if (!string.IsNullOrEmpty(groupBy)) {
				// Populate sorted group list.
				List<ListViewGroup> groupList = new List<ListViewGroup>();
				foreach (TObject o in m_objects) {
					string groupName = currentView.GetObjectGroup(o, groupBy);
					if (groupName != null && groupList.Find(g => g.Name == groupName) == null) {
						groupList.Add(new ListViewGroup(groupName, groupName));
					}
				}
				groupList.Sort((a, b) => string.Compare(a.Name, b.Name));
				groupList.ForEach(g => objectView.Groups.Add(g));
			}

			int count = 0;
			foreach (TObject o in m_objects) {
				++count;
				if (!filterActive || m_filter.Filter(o)) {
					ListViewItem vi = new ListViewItem();
					vi.Tag = o;
					// The number is the 1-based position in m_objects, counted before filtering:
					// if the second of three objects is filtered out, the list shows 1 and 3.
					vi.Text = count.ToString();
					UpdateItem(vi, o);
					objectView.Items.Add(vi);
				}
			}
			objectView.EndUpdate();

			// Show the initial selection.
			ListViewItem itemToSelect = FindListItem(currentObj);
			if (itemToSelect == null) {
				SelectFirstObject();
			} else {
				itemToSelect.Selected = true;
				itemToSelect.Focused = true;
				itemToSelect.EnsureVisible();
			}

			foreach (ToolStripMenuItem item in groupByToolStripMenuItem.DropDownItems) {
				// With no grouping, groupBy is null and no entry is checked, since "None" has the
				// id "null".
				item.Checked = ((GroupingInfo)item.Tag).id == groupBy;
			}
			UpdateStatusBar();
		}

		private void UpdateItem(ListViewItem item, TObject o) {
			// Adds the second column cell on first use so the display name can be written.
			if (item.SubItems.Count < 2) {
				item.SubItems.Add("");
			}
			item.SubItems[1].Text = this.GetDisplayName(o);
			if (!string.IsNullOrEmpty(m_currentGroupingInfo.id)) {
				string groupName = currentView.GetObjectGroup(o, m_currentGroupingInfo.id);
				if (groupName != null) 
					item.Group = objectView.Groups[groupName];
			}
		}

		private string GetDisplayName(TObject o) {
			return rbShowName.Checked ? GetObjectName(o) : o.id;
		}

		/// <summary>
		/// The view's name is preferred; the object's own name is the fallback when the view
		/// returns null.
		/// </summary>
		private string GetObjectName(TObject o) {
			string name = currentView.GetObjectName(o);
			if (name == null) {
				name = (string)o.name;
			}
			return name;
		}

		/// <summary>
		/// Centres each radio button in its half of the panel: width 220 gives halves of 110, so
		/// the 36-pixel ID button goes to x 37 and the 53-pixel Name button to 28 + 110 = 138.
		/// </summary>
		private void splitContainer_Panel1_Resize(object sender, EventArgs e) {
			int width = mainSplitter.Panel1.Width / 2;
			rbShowID.Location = new Point((width - rbShowID.Width) / 2, rbShowID.Top);
			rbShowName.Location = new Point((width - rbShowName.Width) / 2 + width, rbShowName.Top);
		}

		private void Filter_Clicked(object sender, EventArgs e) {
			// Both buttons raise CheckedChanged when the choice switches; reacting only to the
			// checked one rebuilds the list once.
			if (((RadioButton)sender).Checked)
				this.ShowObjects(true);
		}

		private void ShowObject(TObject o) {
			// Uses the view's name without the fallback in GetObjectName, so the caption can be
			// empty.
			lblCaption.Text = (o == null) ? null : currentView.GetObjectName(o);
			if (o != null) {
				currentView.OnObjectSelected(o);
			}
		}

		/// <summary>
		/// Lets the last column fill the rest of the client width, less 5 pixels: client width 221
		/// with a 35-pixel first column gives 181.
		/// </summary>
		private void objectView_Resize(object sender, EventArgs e) {
			ColumnHeader chResize = objectView.Columns[objectView.Columns.Count - 1];
			int originalWidth = 0;
			for (int i = 0; i < chResize.Index; i++) {
				originalWidth += objectView.Columns[i].Width;
			}
			chResize.Width = objectView.ClientSize.Width - originalWidth - 5;
		}

		private void objectView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
			// Deselection events are ignored so the selection is not cleared between deselecting
			// the old item and selecting the new one.
			if (!e.IsSelected) {
				return;
			}
			if (e.Item == null) {
				this.selectedObject = null;
			} else {
				this.selectedObject = (TObject)e.Item.Tag;
			}
		}

		/// <summary>
		/// Compares by reference; returns null when the object is not listed, for example filtered
		/// out or null.
		/// </summary>
		private ListViewItem FindListItem(TObject o) {
			foreach (ListViewItem item in objectView.Items) {
				if (item.Tag == o) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Called by the view through the host after it edits the selected object: refreshes that
		/// row's text and group, then reassigns the selection to refresh the caption.
		/// </summary>
		private void ObjectChanged() {
			TObject current = this.selectedObject;
			ListViewItem item = FindListItem(current);
			if (item != null) {
				UpdateItem(item, current);
				item.EnsureVisible();
			}
			this.selectedObject = current;
		}

		private void newToolStripMenuItem_Click(object sender, EventArgs e) {
			NewObject();
		}

		private void deleteToolStripMenuItem_Click(object sender, EventArgs e) {
			DeleteObject();
		}

		private void NewObject() {
			TObject o;
			// IndexOf gives -1 with nothing selected, so the new object goes to position 0;
			// otherwise it goes right after the selection.
			int index = m_objects.IndexOf(this.selectedObject) + 1;
			try {
				o = currentView.CreateNewObject(index);
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// The view's object always gets a generated ID here, replacing any ID the view set.
			o.id = GetNewObjectID();
			InsertObject(o, index);
		}

		private string GetNewObjectID() {
			return GetUniqueObjectID("NEW_OBJECT_");
		}

		private string GetPastedObjectID(string origID) {
			// The original ID is kept unless an exact, case-sensitive match exists.
			bool exists = m_objects.Exists(i => i.id == origID);
			return exists ? GetUniqueObjectID("PASTED_OBJECT_") : origID;
		}

		/// <summary>
		/// Starts at one more than the number of IDs with the prefix, then bumps until no ID
		/// matches case-insensitively. With NEW_OBJECT_1 and NEW_OBJECT_3 present, 3 is tried,
		/// clashes, and NEW_OBJECT_4 is returned.
		/// </summary>
		private string GetUniqueObjectID(string baseName) {
			// Find highest number.
			int id = 1;
			foreach (TObject o in m_objects) {
				if (o.id != null && o.id.StartsWith(baseName)) {
					id++;
				}
			}
			string newID = baseName + id;

			// Make sure each ID is unique.
			bool hadMatch;
			do {
				hadMatch = false;
				foreach (TObject o in m_objects) {
					if (o.id != null && string.Compare(o.id, newID, true) == 0) {
						id++;
						hadMatch = true;
						break;
					}
				}
				newID = baseName + id;
			} while (hadMatch);
			return newID;
		}

		private void DeleteObject() {
			if (this.selectedObject != null && MessageBox.Show(this, string.Format("Do you really want to delete '{0}'?", this.selectedObject.safeName), m_editor.plugin.pluginName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				ListViewItem itemToSelect = null;
				TObject deadObj = this.selectedObject;
				// The view deletes first; if it throws, the list and m_objects stay unchanged.
				try {
					currentView.DeleteObject(deadObj);
				} catch (Exception ex) {
					MessageBox.Show(this, ex.Message, m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				m_objects.Remove(deadObj);
				m_editor.dirty = true;
				foreach (ListViewItem item in objectView.Items) {
					if (item.Tag == deadObj) {
						itemToSelect = item;
						break;
					}
				}

				// The neighbour is found before removal because item indices shift afterwards:
				// deleting B from A, B, C picks C, whose index becomes 1 after removal.
				ListViewItem nextItem = GetNextItem(itemToSelect);
				if (itemToSelect != null) {
					objectView.Items.Remove(itemToSelect);
				}
				this.SelectFirstObject(nextItem == null ? -1 : nextItem.Index);
				UpdateStatusBar();
			}
		}

		/// <summary>
		/// Ungrouped, returns the following item, or the previous one for the last item, and null
		/// for a sole item. Grouped, the group's items are ordered by list index and the neighbour
		/// is taken inside the group; a sole group member gives index -1 and null.
		/// </summary>
		private ListViewItem GetNextItem(ListViewItem item) {
			if (item == null) {
				return null;
			}

			if (item.Group == null) {
				if (item.ListView.Items.Count < 2) {
					return null;
				}
				return item.Index == item.ListView.Items.Count - 1
					? item.ListView.Items[item.Index - 1]
					: item.ListView.Items[item.Index + 1];
			} else {
				List<ListViewItem> list = new List<ListViewItem>(item.Group.Items.Count);
				foreach (ListViewItem lvi in item.Group.Items) {
					list.Add(lvi);
				}
				list.Sort((a, b) => a.Index - b.Index);

				int nextIndex = list.IndexOf(item);
				if (nextIndex == list.Count-1) {
					nextIndex--;
				} else {
					nextIndex++;
				}
				return (nextIndex < 0) ? null : list[nextIndex];
			}
		}

		private void SelectFirstObject() {
			this.SelectFirstObject(-1);
		}

		/// <summary>
		/// A suggested index beyond the end is clamped to the last item; without one, the first
		/// item of the first group, else the first item, is chosen. Selecting raises
		/// ItemSelectionChanged, which sets selectedObject; an empty list clears the caption
		/// instead.
		/// </summary>
		private void SelectFirstObject(int suggestedIndex) {
			ListViewItem i = null;
			if (suggestedIndex >= 0) {
				if (suggestedIndex >= objectView.Items.Count) {
					suggestedIndex = objectView.Items.Count - 1;
				}
				if (suggestedIndex >= 0 && suggestedIndex < objectView.Items.Count) {
					i = objectView.Items[suggestedIndex];
				}
			}
			if (i == null) {
				if (objectView.Groups.Count > 0 && objectView.Groups[0].Items.Count > 0) {
					i = objectView.Groups[0].Items[0];
				}
				if (i == null && objectView.Items.Count > 0) {
					i = objectView.Items[0];
				}
			}

			if (i != null) {
				i.Selected = true;
				i.Focused = true;
				i.EnsureVisible();
			} else {
				this.ShowObject(null);
			}
		}

		#region Clipboard
		/// <summary>
		/// Modifiers must match exactly, so Ctrl+Shift+V does nothing. Ctrl+C or Ctrl+Insert
		/// copies, Ctrl+V or Shift+Insert pastes, Ctrl+F opens find, Insert adds and Delete
		/// deletes.
		/// </summary>
		private void objectView_KeyDown(object sender, KeyEventArgs e) {
			if (e.Modifiers == Keys.Control) {
				if (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert) {
					CopyObject();
				} else if (e.KeyCode == Keys.V) {
					PasteObject();
				} else if (e.KeyCode == Keys.F) {
					ShowFind();
				}
			} else if (e.Modifiers == Keys.Shift) {
				if (e.KeyCode == Keys.Insert) {
					PasteObject();
				}
			} else if (e.Modifiers == Keys.None) {
				switch (e.KeyCode) {
					case Keys.Insert:
						NewObject();
						break;
					case Keys.Delete:
						DeleteObject();
						break;
				}
			}
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e) {
			CopyObject();
		}

		private void pasteToolStripMenuItem_Click(object sender, EventArgs e) {
			PasteObject();
		}

		private void CopyObject() {
			if (this.selectedObject != null) {
				// A clone is stored so later edits to the object do not change the clipboard
				// contents.
				m_editor.clipboard.SetObject(this.selectedObject.Clone());
			}
		}

		private void PasteObject() {
			PasteObject(this.selectedObject);
		}

		private void PasteObjectAtEnd() {
			// Pastes after the last object, i.e. at position Count; an empty list gives position
			// 0.
			PasteObject(m_objects.Count > 0 ? m_objects[m_objects.Count - 1] : null);
		}

		private void PasteObject(TObject relativeTo) {
			TObject o = m_editor.clipboard.GetObject() as TObject;
			if (o == null) {
				return;
			}

			// Cloned again so one clipboard entry can be pasted several times as separate objects.
			o = o.Clone();
			o.id = GetPastedObjectID(o.id);
			int newPos = m_objects.IndexOf(relativeTo) + 1;

			try {
				// The view may return a different object, which is the one inserted;
				// NotImplementedException is reported as unsupported pasting.
				o = currentView.PasteObject(o, newPos);
			} catch (Exception ex) {
				if (ex is NotImplementedException) {
					MessageBox.Show(this, "Pasting is not supported for this type of document.", m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				} else {
					MessageBox.Show(this, string.Format("Error pasting from clipboard:\n\n{0}", ex.Message), m_editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				return;
			}

			InsertObject(o, newPos);
		}

		private void InsertObject(TObject o, int where) {
			// Clearing the sort and closing find makes the list show every object in file order,
			// so FindListItem finds the inserted object after the rebuild.
			objectView.Sort(0, SortOrder.None);
			CloseFind();
			ShowObjects();

			m_objects.Insert(where, o);
			ShowObjects();
			
			ListViewItem item = FindListItem(o);
			item.Selected = true;
			item.Focused = true;
			item.EnsureVisible();
			this.selectedObject = o;
			m_editor.dirty = true;
			UpdateStatusBar();
		}

		private void leftContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			TObject obj = this.selectedObject;
			TObject pasteObj = m_editor.clipboard.GetObject() as TObject;

			// Paste entries are enabled only when the clipboard holds a TObject the view accepts;
			// copy and delete need a selection.
			bool paste = (pasteObj != null) && currentView.CanPasteObject(pasteObj);
			copyToolStripMenuItem.Enabled = (obj != null);
			deleteToolStripMenuItem.Enabled = (obj != null);
			pasteToolStripMenuItem.Enabled = paste;
			pasteToEndToolStripMenuItem.Enabled = paste;
		}
		#endregion

		#region Filter
		private void SetFilter(Control filter) {
			m_filter = (ITFileFilter)filter;
			findBox.Controls.Add(filter);
			// Sizes the upper pane so the find panel fits the filter plus its caption: height 403,
			// filter 70 and caption 20 give 313.
			leftSplitter.SplitterDistance = leftSplitter.Height - filter.Height - findBox.captionHeight;
			filter.Dock = DockStyle.Fill;
		}

		private void findBox_Close(object sender, EventArgs e) {
			CloseFind();
		}

		private void FilterChanged() {
			ShowObjects(true);
		}

		private void MainWindow_KeyDown(object sender, KeyEventArgs e) {
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.F) {
				ShowFind();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Does nothing until a view has registered a filter. Expanding the panel makes
		/// filterActive true, so the rebuild applies the filter.
		/// </summary>
		private void ShowFind() {
			if (m_filter == null) {
				return;
			}
			leftSplitter.Panel2Collapsed = false;
			this.SelectNextControl(this.leftSplitter.Panel2, true, true, true, false);
			this.FilterChanged();
			findToolStripMenuItem.Checked = true;
		}

		private void CloseFind() {
			// Collapsing makes filterActive false, so the rebuild lists every object again.
			leftSplitter.Panel2Collapsed = true;
			this.FilterChanged();
			this.objectView.Focus();
			findToolStripMenuItem.Checked = false;
		}

		private void findToolStripMenuItem_Click(object sender, EventArgs e) {
			if (findToolStripMenuItem.Checked) {
				CloseFind();
			} else {
				ShowFind();
			}
		}
		#endregion

		#region Misc
		private void AssignIcons() {
			Size size = new Size(16, 16);
			newToolStripMenuItem.Image = Resources.NewDocument.ToImage(size);
			copyToolStripMenuItem.Image = Resources.Copy.ToImage(size);
			pasteToolStripMenuItem.Image = Resources.Paste.ToImage(size);
			pasteToEndToolStripMenuItem.Image = pasteToolStripMenuItem.Image;
			findToolStripMenuItem.Image = Resources.Find.ToImage(size);
			deleteToolStripMenuItem.Image = Resources.Delete.ToImage(size);
		}

		/// <summary>
		/// Counts the listed items, which excludes filtered-out objects: "1 object", "0 objects".
		/// </summary>
		private void UpdateStatusBar() {
			countToolStripStatusLabel.Text = string.Format("{0} object", objectView.Items.Count) + 
				(objectView.Items.Count == 1 ? null : "s");
		}


		#endregion

		private void pasteToEndToolStripMenuItem_Click(object sender, EventArgs e) {
			PasteObjectAtEnd();
		}
	}
}
