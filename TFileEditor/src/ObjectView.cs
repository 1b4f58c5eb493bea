using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using GALRALIX.X2Core;
using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Base class for main object view.
	/// </summary>
	internal class ObjectView: UserControl, ITFileViewInstance, IPropertyResolver
	{
		/// <summary>The <see cref="TObject.id"/> property.</summary>
		public static readonly ObjectProperty  PROP_ID = new ObjectProperty("ID");
		/// <summary>The <see cref="TObjectE.bodyFile"/> property.</summary>
		public static readonly ObjectProperty  PROP_MODELFILE = new ObjectProperty("Model file");
		/// <summary>The <see cref="TObject.pictureID"/> property.</summary>
		public static readonly ObjectProperty  PROP_PICTUREID = new ObjectProperty("Picture ID");

		/// <summary>
		/// Rotations are shown by value, not bound to a member, so PropertyChanged writes them back
		/// by hand.
		/// </summary>
		private static readonly ObjectProperty  PROP_ROT_X = new ObjectProperty("Rotation X", TObjectUnits.UNIT_ANGULAR_ROTATION);
		private static readonly ObjectProperty  PROP_ROT_Y = new ObjectProperty("Rotation Y", TObjectUnits.UNIT_ANGULAR_ROTATION);
		private static readonly ObjectProperty  PROP_ROT_Z = new ObjectProperty("Rotation Z", TObjectUnits.UNIT_ANGULAR_ROTATION);

		/// <summary>The <see cref="TObject.name"/> property's id.</summary>
		private static readonly ObjectProperty  PROP_NAME_ID = new ObjectProperty("Name ID", ObjectPropertyType.Int);
		/// <summary>The <see cref="TObject.name"/> property's text.</summary>
		private static readonly ObjectProperty  PROP_NAME = new ObjectProperty("Name", ObjectPropertyType.ReadOnlyString); // special type: readonly
		/// <summary><see cref="TObjectE.volume"/></summary>
		private static readonly ObjectProperty  PROP_VOLUME = new ObjectProperty("Volume", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.relativeValue"/></summary>
		private static readonly ObjectProperty  PROP_RELVAL = new ObjectProperty("Relative value", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.priceModifier1"/></summary>
		private static readonly ObjectProperty  PROP_PRICEMOD_1 = new ObjectProperty("Price modifier 1", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.priceModifier2"/></summary>
		private static readonly ObjectProperty  PROP_PRICEMOD_2 = new ObjectProperty("Price modifier 2", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.size"/></summary>
		private static readonly ObjectProperty  PROP_SIZE = new ObjectProperty("Size", ObjectPropertyType.Int, ObjectPropertyType.List);
		/// <summary><see cref="TObjectE.relativeValuePlayer"/></summary>
		private static readonly ObjectProperty  PROP_RELVAL_PLAYER = new ObjectProperty("Relative value (player)", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.minimumNotoriety"/></summary>
		private static readonly ObjectProperty  PROP_MIN_NOTORIETY = new ObjectProperty("Minimum notoriety", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.videoID"/></summary>
		private static readonly ObjectProperty  PROP_VIDEO_ID = new ObjectProperty("Video ID", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.skinIndex"/></summary>
		private static readonly ObjectProperty  PROP_SKIN_INDEX = new ObjectProperty("Skin index", ObjectPropertyType.Int);
		/// <summary><see cref="TObjectE.race"/></summary>
		public static readonly ObjectProperty  PROP_RACE = new ObjectProperty("Race", ObjectPropertyType.Int, ObjectPropertyType.List);

		/// <summary><see cref="TObject.subtype"/></summary>
		protected ObjectProperty  PROP_SUBTYPE = new ObjectProperty("Subtype");

		protected CommonValues  m_commonValues;

		/// <summary>The <see cref="TObject"/> that is currently selected and displayed.</summary>
		protected TObject  currentObject
		{
			get
			{
				return m_object;
			}
		}

		/// <summary>The <see cref="TFile"/>s container.</summary>
		protected ITFileViewHost  m_container;

		private TObject  m_object;

		private ToolStripMenuItem  m_descMenuItem;
		private bool  m_descPanelVisible;


		/// <summary>The game version.</summary>
		protected GameVersion.MajorVersion  gameVersion;

	
		/// <summary>
		/// Constructor.
		/// </summary>
		public ObjectView()
		{
			InitializeComponent();
		}

		#region Interface implementation

		void ITFileViewInstance.OnCreated(ITFileViewHost host)
		{
			m_container = host;
			// The description panel starts collapsed and opens only once an object with a
			// description is shown.
			mainSplitter.Panel2Collapsed = true;
			mainSplitter.SplitterDistance = host.pluginKey.GetIntValue("DescriptionSplitterDistance", mainSplitter.SplitterDistance);
			// The panel defaults to visible when no setting is stored.
			m_descPanelVisible = host.pluginKey.GetIntValue("ShowDescriptionPanel", 1) != 0;

			m_commonValues = new CommonValues(host.editor.stringResources);

			// m_container is already set here, which the base filter needs in Init. A null filter
			// means the view has no find panel.
			ITFileFilter  filter = OnCreateFilterControl();
			if (filter != null)
				m_container.RegisterFilter(filter);

			// View menu
			ToolStripMenuItem  viewMenu = new ToolStripMenuItem("&View");
			// MatchOnly merges this item into an existing "&View" menu with the same text instead
			// of adding a second one.
			viewMenu.MergeAction = MergeAction.MatchOnly;
			host.mainMenu.Items.Add(viewMenu);
			m_descMenuItem = (ToolStripMenuItem)
				viewMenu.DropDown.Items.Add("Show description", null, ShowDescriptionItem_Click);
			m_container.editor.UpdateMenu();

			// The derived hook runs last, after the host, common values, filter and menu are
			// ready.
			OnCreated();
		}

		private void  ShowDescriptionItem_Click(object sender, EventArgs a)
		{
			// Showing is only attempted; with no description available, the panel stays closed and
			// the item unchecked.
			if (((ToolStripMenuItem) sender).Checked)
				CloseDescriptionPanel();
			else
				ShowDescriptionIfAvail();
		}

		/// <summary>Called when <see cref="OnCreated"/> has finished.</summary>
		protected virtual void  OnCreated()
		{
			
		}

		TObjectList<TObject>  ITFileViewInstance.LoadFile(string fileName, Stream stream)
		{
			return LoadFile(fileName, stream);
		}
		/// <summary>Loads the specified file.</summary>
		/// <seealso cref="ITFileViewInstance.LoadFile"/>
		protected virtual TObjectList<TObject>  LoadFile(string fileName, Stream stream)
		{
			throw new NotImplementedException("You must implement this function in your derived class.");
		}

		public virtual void  SaveFile(string fileName, Stream stream)
		{
			throw  new NotImplementedException();
		}

		void ITFileViewInstance.OnObjectSelected(TObject o)
		{
			m_object = o;
 			// Only called with a non-null object, because MainWindow.ShowObject skips
 			// OnObjectSelected for null. ShowObjectBegin would fail on a null object.
 			ShowObject();
		}

		string ITFileViewInstance.GetObjectName(TObject o)
		{
			return GetObjectName(o);
		}
		/// <summary>Returns the <paramref name="o"/>'s displayable name.</summary>
		/// <seealso cref="ITFileViewInstance.GetObjectName"/>
		protected virtual string GetObjectName(TObject o)
		{
			// safeName is the fallback; derived views override this for a better display name.
			return  o.safeName;
		}

		TObject ITFileViewInstance.CreateNewObject(int where)
		{
			return CreateNewObject(where);
		}
		/// <summary>Create a new object.</summary>
		/// <seealso cref="ITFileViewInstance.CreateNewObject"/>
		protected virtual TObject CreateNewObject(int where)
		{
			throw new NotImplementedException("You must implement this function in your derived class.");
		}

		void ITFileViewInstance.DeleteObject(TObject o)
		{
			DeleteObject(o);
		}
		/// <summary>Deletes an object.</summary>
		/// <seealso cref="ITFileViewInstance.DeleteObject"/>
		protected virtual void DeleteObject(TObject o)
		{
			throw new NotImplementedException("You must implement this function in your derived class.");
		}

		#endregion // Interface implementation

		#region Show object properties code

		/// <summary>Displays the currently selected object.</summary>
		protected virtual void  ShowObject()
		{
			// The list is rebuilt from scratch on every selection. Derived overrides add their own
			// rows between ShowObjectBegin and ShowObjectEnd.
			propView.Items.Clear();
		
			ShowObjectBegin(currentObject);
			ShowObjectEnd(currentObject);

			ShowDescription();
		}

		/// <summary>Adds a <see cref="ObjectValue"/> to the <see cref="propView"/>.</summary>
		/// <param name="property">Information about the property.</param>
		/// <param name="value">The value itself.</param>
		protected void  AddProperty(ObjectProperty property, object value)
		{
			AddProperty(propView, new ObjectValue(property, value));
		}

		/// <summary>Adds a <see cref="ObjectValue"/> to the <see cref="propView"/>.</summary>
		/// <param name="property">Information about the property.</param>
		/// <param name="obj">Object to take the value from.</param>
		/// <param name="memberName">Name of the field or property of the object.</param>
		protected void  AddProperty(ObjectProperty property, object obj, string memberName)
		{
			AddProperty(propView, new ObjectValue(property, obj, memberName));
		}

		/// <summary>Adds a <see cref="ObjectValue"/> to the <see cref="propView"/>.</summary>
		/// <param name="property">Information about the property.</param>
		/// <param name="value">The value itself.</param>
		protected void  AddProperty(ListView view, ObjectProperty property, object value)
		{
			AddProperty(view, new ObjectValue(property, value));
		}

		/// <summary>Adds a <see cref="ObjectValue"/> to the <see cref="propView"/>.</summary>
		/// <param name="property">Information about the property.</param>
		/// <param name="obj">Object to take the value from.</param>
		/// <param name="memberName">Name of the field or property of the object.</param>
		protected void  AddProperty(ListView view, ObjectProperty property, object obj, string memberName)
		{
			AddProperty(view, new ObjectValue(property, obj, memberName));
		}


		private void  AddProperty(ListView view, ObjectValue v)
		{
			ListViewItem  item = new ListViewItem(v.name);
			// The ObjectValue is kept in Tag so propView_ItemActivate can edit it.
			item.Tag = v;

			// The friendly form is shown when one exists; otherwise the raw value is shown.
			object  translated = GetFriendlyPropertyValue(v);
			if (translated == null)
			    translated = v.value;

			item.SubItems.Add(Convert.ToString(translated));

			view.Items.Add(item);
		}

		/// <summary>Shows the begin of <paramref name="obj"/>'s data.</summary>
		protected void  ShowObjectBegin(TObject obj)
		{
			ShowObjectBegin(propView, obj);
		}

		/// <summary>Shows the begin of <paramref name="obj"/>'s data.</summary>
		protected void  ShowObjectBegin(ListView view, TObject obj)
		{
			AddProperty(view, PROP_ID, obj, "id");
			AddProperty(view, PROP_MODELFILE, obj, "bodyFile");
			AddProperty(view, PROP_PICTUREID, obj, "pictureID");
			AddProperty(view, PROP_ROT_X, obj.rotation.x);
			AddProperty(view, PROP_ROT_Y, obj.rotation.y);
			AddProperty(view, PROP_ROT_Z, obj.rotation.z);
			AddProperty(view, PROP_SUBTYPE, obj, "subtype");
			// The name id is editable, while the name text is read-only. Changing the id reloads
			// the text in PropertyChanged.
			AddProperty(view, PROP_NAME_ID, obj.name.id);
			AddProperty(view, PROP_NAME, obj.name.text); // special type: readonly

			// others are added in the caller/derived
		}

		/// <summary>Shows the end of <paramref name="obj"/>'s data.</summary>
		protected void  ShowObjectEnd(TObject obj)
		{
			ShowObjectEnd(propView, obj);
		}

		/// <summary>Shows the end of <paramref name="obj"/>'s data.</summary>
		protected void  ShowObjectEnd(ListView view, TObject obj)
		{
			AddProperty(view, PROP_VOLUME, obj, "volume");
			AddProperty(view, PROP_RELVAL, obj, "relativeValue");
			AddProperty(view, PROP_PRICEMOD_1, obj, "priceModifier1");
			AddProperty(view, PROP_PRICEMOD_2, obj, "priceModifier2");
			AddProperty(view, PROP_SIZE, obj, "size");
			AddProperty(view, PROP_RELVAL_PLAYER, obj, "relativeValuePlayer");
			AddProperty(view, PROP_MIN_NOTORIETY, obj, "minimumNotoriety");
			AddProperty(view, PROP_VIDEO_ID, obj, "videoID");
			AddProperty(view, PROP_SKIN_INDEX, obj, "skinIndex");
		}


		private void propView_Resize(object sender, EventArgs e)
		{
			// The value column fills the remaining width minus 5 px.
			propView.Columns[1].Width = propView.ClientSize.Width - propView.Columns[0].Width - 5;
		}


		IList<string>  IPropertyResolver.GetPossibleValues(ObjectProperty prop)
		{
			return GetPossibleValues(prop);
		}
		/// <summary>
		/// This function returns a list of strings if the given property
		/// can only have certain values.
		/// </summary>
		/// <remarks>
		/// Derive this function to implement your own stuff.
		/// </remarks>
		protected virtual IList<string>  GetPossibleValues(ObjectProperty prop)
		{
			if (prop == PROP_SIZE)
				return m_commonValues.SIZE_NAMES;
			else if (prop == PROP_RACE)
				return m_commonValues.raceNames.names;
			else
				return null;
		}


		void IPropertyResolver.CheckValue(ObjectProperty prop, object value)
		{
			CheckValue(m_container, currentObject, prop, value);
		}
		/// <summary>
		/// Checks the given value for the given property.
		/// Fires exceptions if an error occured, for example the id was not unique.
		/// </summary>
		public static void CheckValue(ITFileViewHost container, TObject currentObject, ObjectProperty prop, object value)
		{
			// String-valued properties reject '/' and ';'. Throwing is how a value is refused.
			if (prop.type == ObjectPropertyType.String)
			{
				if (value.ToString().IndexOfAny(new char[] {'/', ';'}) >= 0)
					throw new ApplicationException("Invalid character(s) encountered ('/', ';').");
			}

			// ID uniqueness is checked by the host against the other objects.
			if (prop == PROP_ID)
				container.CheckUniqueID(currentObject, value.ToString());
		}


		object IPropertyResolver.ConvertValueToFriendly(ObjectProperty prop, string value )
		{
			return ConvertValueToFriendly(prop, value);
		}
		/// <summary>
		/// This function converts the raw values to friendly values.
		/// </summary>
		protected virtual object  ConvertValueToFriendly(ObjectProperty prop, string value)
		{
			// Raw rotation is multiplied by 60 for display: 1.5 shows as "90.0".
			if (prop.unit == TObjectUnits.UNIT_ANGULAR_ROTATION)
				return string.Format("{0:0.0}", Convert.ToSingle(value) * 60f);

			if (prop.unit == TObjectUnits.UNIT_SPEED)
				return string.Format("{0:0.0}", Convert.ToInt32(value) / GameProperties.X3.distanceModifier);
			if (prop.unit == TObjectUnits.UNIT_DISTANCE)
				return string.Format("{0:0}", Convert.ToInt32(value) / GameProperties.X3.distanceModifier);
			// Milliseconds are shown as seconds: 2500 shows as "2.5".
			if (prop.unit == TObjectUnits.UNIT_TIME)
				return string.Format("{0:0.0}", Convert.ToInt32(value) / 1000.0);

			if (prop.unit == TObjectUnits.UNIT_RATE_OF_FIRE)
			{
				double  d = Convert.ToDouble(value);
				// Shown as 60000 divided by the raw value, so 500 gives "120.0". Zero is shown as
				// "0" instead of dividing.
				if (d != 0)
					return string.Format("{0:0.0}", 60000.0 / d);
				return "0";
			}

			return value;
		}


		object IPropertyResolver.ConvertFriendlyToValue(ObjectProperty prop, string value)
		{
			return ConvertFriendlyToValue(prop, value);
		}
		/// <summary>
		/// This function converts the friendly values to raw values.
		/// </summary>
		protected virtual object ConvertFriendlyToValue(ObjectProperty prop, string value)
		{
			// These are the inverses of ConvertValueToFriendly: 90 becomes 1.5 rotation, 2.5
			// becomes 2500 time, and 120 becomes 500 rate of fire.
			if (prop.unit == TObjectUnits.UNIT_ANGULAR_ROTATION)
				return Convert.ToSingle(value) / 60.0f;

			if (prop.unit == TObjectUnits.UNIT_SPEED || prop.unit == TObjectUnits.UNIT_DISTANCE)
				return Convert.ToSingle(value) * GameProperties.X3.distanceModifier;

			if (prop.unit == TObjectUnits.UNIT_TIME)
				return Convert.ToDouble(value) * 1000.0;

			if (prop.unit == TObjectUnits.UNIT_RATE_OF_FIRE)
				return Convert.ToInt32(60000.0 / Convert.ToDouble(value));

			return value;
		}

		bool IPropertyResolver.ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			return ConvertValueToListIndex(prop, value, ref index);
		}
		/// <summary>
		/// Maps a value to a list item index.
		/// </summary>
		protected virtual bool  ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			if (prop == PROP_RACE)
			{
				// Returns true even when the race is not found, so GetFriendlyPropertyValue skips
				// the direct integer conversion and shows the raw value.
				index = m_commonValues.raceNames.IndexOf(value);
				return true;
			}
			return  false;
		}

		object IPropertyResolver.ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			return ConvertListIndexToValue(prop, index);
		}
		/// <summary>
		/// Maps a list item index to a value.
		/// </summary>
		protected virtual object  ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			// Returns the string id of the chosen race, not the list index.
			if (prop == PROP_RACE)
				return	m_commonValues.raceNames.strings[index].id;

			return  null;
		}


		/// <summary>
		/// Double-clicking a property item causes the editing dialog to be opened.
		/// </summary>
		private void propView_ItemActivate(object sender, EventArgs e)
		{
			// Activation requires a selected item, so SelectedItems[0] exists.
			EditProperty((ObjectValue) propView.SelectedItems[0].Tag);
		}


		/// <summary>Opens an edit dialog for the current property.</summary>
		protected virtual void  EditProperty(ObjectValue val)
		{
			if (val.type == ObjectPropertyType.ReadOnlyString)
			{
				MessageBox.Show(this, "Property is read-only.",
					m_container.editor.plugin.pluginName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// The dialog changes val.value in place, so the old value must be captured first.
			object  oldValue = val.value;

			PropertyEditDialog  dialog = new PropertyEditDialog();
			if (dialog.EditValue(this, this, val) != DialogResult.OK)
				return;

			// An unchanged value does not mark the document dirty.
			if (object.Equals(val.value, oldValue))
				return; // no need to change

			PropertyChanged(val);
		}


		/// <summary>Is called when a property has had its value changed.</summary>
		protected virtual void  PropertyChanged(ObjectValue val)
		{
			// Rotation and name id were added as plain values rather than member bindings, so they
			// are copied back to the object here.
			m_container.dirty = true;
			// The name is looked up again so its text follows the new id.
			if (val == PROP_NAME_ID)
				m_object.name = m_container.editor.stringResources.GetString(17,(int) val.value);
			else if (val == PROP_ROT_X)
				m_object.rotation.x = Convert.ToSingle(val.value);
			else if (val == PROP_ROT_Y)
				m_object.rotation.y = Convert.ToSingle(val.value);
			else if (val == PROP_ROT_Z)
				m_object.rotation.z = Convert.ToSingle(val.value);

			// Lets the host refresh the list row and redisplay the object.
			m_container.ObjectChanged();
		}


		private object GetFriendlyPropertyValue(ObjectValue v)
		{
			object  translated = null;

			if (v.isTranslated)
			{
				if (v.translatedType == ObjectPropertyType.List)
				{
					IList<string>  values = GetPossibleValues(v);

					int  i = -1;
					// If no mapping applies, the value itself is tried as an index. A failed
					// conversion leaves -1, and the raw value is shown.
					if (!ConvertValueToListIndex(v, v.value, ref i) && v.value != null) // try direct conversion
						try { i = Convert.ToInt32(v.value); } catch {}

					// Indexes outside the list fall through to the raw value.
					if (i >= 0 && values != null && i < values.Count)
						translated = values[i];
				}
				else
				{
					translated = ConvertValueToFriendly(v, Convert.ToString(v.value));
					// An infinite double from an override is dropped rather than displayed.
					if (translated is double && double.IsInfinity((double) translated))
						translated = null;

					if (v.translatedType == ObjectPropertyType.Int)
						translated = Convert.ToInt32(translated);
					else if (v.translatedType == ObjectPropertyType.Float)
						translated = Convert.ToSingle(translated);

					// The unit name is appended after a space.
					if (!string.IsNullOrEmpty(v.unitName))
						translated = string.Format("{0} {1}", translated, v.unitName);
				}
			}

			return translated != null ? translated : v.value;
		}

		#endregion // Show object properties code

		#region Grouping support

		List<GroupingInfo>  ITFileViewInstance.GetGroupingInfo()
		{
			return GetGroupingInfo();
		}
		protected virtual List<GroupingInfo>  GetGroupingInfo()
		{
			return null;
		}

		string ITFileViewInstance.GetObjectGroup(TObject o, string groupID)
		{
			return GetObjectGroup(o, groupID);
		}
		/// <summary>
		/// Renames the specified <paramref name="o"/>'s properties
		/// to fit in a certain group and returns that group's name.
		/// </summary>
		public virtual string  GetObjectGroup(TObject o, string groupID)
		{
			// Null means the object belongs to no group.
			return  null;
		}

		#endregion // Grouping support

		bool ITFileViewInstance.CanPasteObject(TObject o)
		{
			return OnCanPasteObject(o);
		}
		TObject ITFileViewInstance.PasteObject(TObject o, int where)
		{
			return OnPasteObject(o, where);
		}
		protected virtual TObject OnPasteObject(TObject o, int where)
		{
			throw new NotImplementedException();
		}
		protected virtual bool  OnCanPasteObject(TObject o)
		{
			// The base view refuses pasting, so MainWindow disables the paste menu items.
			return  false;
		}

		protected virtual ITFileFilter OnCreateFilterControl()
		{
			// This is called from OnCreated after m_container is set; Init depends on that.
			BasicFilter  f = new BasicFilter();
			f.Init(m_container);
			return  f;
		}

		private void descPanel_Close(object sender, EventArgs e)
		{
			CloseDescriptionPanel();
		}

		/// <summary>
		/// Shows the description for the current object if the Description panel is visible.
		/// </summary>
		public void  ShowDescription()
		{
			if (m_descPanelVisible)
				ShowDescriptionIfAvail();
		}
		/// <summary>
		/// Shows the description for the current object if a description is available.
		/// </summary>
		public void  ShowDescriptionIfAvail()
		{
			int  index = 0;
			// The description is the string right after the name's id in the same resource table.
			// Without an object or name, id 0 is looked up.
			if (m_object != null && !m_object.name.isEmpty)
				index = m_object.name.id + 1;
			GALRALIX.X2Core.StringResources.String  s = m_container.editor.stringResources.GetString(17, index);

			// Closing also clears m_descPanelVisible. After an object without a description, later
			// objects do not reopen the panel until the menu item is used.
			if (s.isEmpty)
			{
				CloseDescriptionPanel(); // hide if not avail
				return;
			}

			descEdit.Text = s.text;
			ShowDescriptionPanel();
		}

		private void ShowDescriptionPanel()
		{
			mainSplitter.Panel2Collapsed = false;
			m_descPanelVisible = true;
			m_descMenuItem.Checked = true;
		}
		private void CloseDescriptionPanel()
		{
			mainSplitter.Panel2Collapsed = true;
			m_descPanelVisible = false;
			m_descMenuItem.Checked = false;
		}

		protected override void  Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				// Assumes OnCreated has run, since the host supplies the key that stores the panel
				// layout for the next session.
				m_container.pluginKey.SetValue("DescriptionSplitterDistance", mainSplitter.SplitterDistance);
				m_container.pluginKey.SetValue("ShowDescriptionPanel", m_descPanelVisible);
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void  InitializeComponent()
		{
			this.propView = new System.Windows.Forms.ListView();
			this.NameHeader = new System.Windows.Forms.ColumnHeader();
			this.ValueHeader = new System.Windows.Forms.ColumnHeader();
			this.mainSplitter = new System.Windows.Forms.SplitContainer();
			this.descPanel = new GALRALIX.X3E.UI.CloseablePanel();
			this.descEdit = new System.Windows.Forms.TextBox();
			this.mainSplitter.Panel1.SuspendLayout();
			this.mainSplitter.Panel2.SuspendLayout();
			this.mainSplitter.SuspendLayout();
			this.descPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// propView
			// 
			this.propView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameHeader,
            this.ValueHeader});
			this.propView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propView.FullRowSelect = true;
			this.propView.Location = new System.Drawing.Point(0, 0);
			this.propView.Name = "propView";
			this.propView.Size = new System.Drawing.Size(526, 240);
			this.propView.TabIndex = 0;
			this.propView.UseCompatibleStateImageBehavior = false;
			this.propView.View = System.Windows.Forms.View.Details;
			this.propView.ItemActivate += new System.EventHandler(this.propView_ItemActivate);
			this.propView.Resize += new System.EventHandler(this.propView_Resize);
			// 
			// NameHeader
			// 
			this.NameHeader.Text = "Name";
			this.NameHeader.Width = 176;
			// 
			// ValueHeader
			// 
			this.ValueHeader.Text = "Value";
			this.ValueHeader.Width = 321;
			// 
			// mainSplitter
			// 
			this.mainSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.mainSplitter.Location = new System.Drawing.Point(0, 0);
			this.mainSplitter.Name = "mainSplitter";
			this.mainSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// mainSplitter.Panel1
			// 
			this.mainSplitter.Panel1.Controls.Add(this.propView);
			// 
			// mainSplitter.Panel2
			// 
			this.mainSplitter.Panel2.Controls.Add(this.descPanel);
			this.mainSplitter.Size = new System.Drawing.Size(526, 347);
			this.mainSplitter.SplitterDistance = 240;
			this.mainSplitter.TabIndex = 1;
			// 
			// descPanel
			// 
			this.descPanel.Controls.Add(this.descEdit);
			this.descPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.descPanel.ForeColor = System.Drawing.SystemColors.Window;
			this.descPanel.Location = new System.Drawing.Point(0, 0);
			this.descPanel.Name = "descPanel";
			this.descPanel.Size = new System.Drawing.Size(526, 103);
			this.descPanel.TabIndex = 0;
			this.descPanel.Text = "Description";
			this.descPanel.Close += new System.EventHandler(this.descPanel_Close);
			// 
			// descEdit
			// 
			this.descEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.descEdit.Location = new System.Drawing.Point(0, 14);
			this.descEdit.Multiline = true;
			this.descEdit.Name = "descEdit";
			this.descEdit.ReadOnly = true;
			this.descEdit.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.descEdit.Size = new System.Drawing.Size(526, 89);
			this.descEdit.TabIndex = 0;
			// 
			// ObjectView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainSplitter);
			this.Name = "ObjectView";
			this.Size = new System.Drawing.Size(526, 347);
			this.mainSplitter.Panel1.ResumeLayout(false);
			this.mainSplitter.Panel2.ResumeLayout(false);
			this.mainSplitter.ResumeLayout(false);
			this.descPanel.ResumeLayout(false);
			this.descPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>The ListView that shows all the properties.</summary>
		protected ListView propView;
		private ColumnHeader NameHeader;
		private ColumnHeader ValueHeader;
		private System.ComponentModel.IContainer components;
		/// <summary>The splitter container.</summary>
		protected SplitContainer mainSplitter;
		private GALRALIX.X3E.UI.CloseablePanel descPanel;
		private TextBox descEdit;
	}
}
