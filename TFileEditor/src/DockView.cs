/*
 * Edits a list of TDock records read from a stream. LoadFile parses them with TDockLoader into
 * m_docks, decides whether subtypes are shown as strings, and gives the base view the list
 * converted to TObject. Create, delete and paste change m_docks directly, and SaveFile writes that
 * list after the container's starting comment. ShowObject fills the property grid through
 * ShowDockProperties. The subtype, race and icon hooks supply choice lists and group names to the
 * base view. FactoryView inherits this class and reuses both the SUBTYPES mechanism and
 * ShowDockProperties.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	class DockView : ObjectWithIconView
	{
		/// <summary>
		/// Holds the loaded docks. Every edit and save below works on this list, so LoadFile must
		/// have set it first.
		/// </summary>
		private TObjectList<TDock> m_docks;

		public DockView()
		{
			// These are the names offered for the subtype property, and a name's position here is
			// the choice index used by the conversion methods below.
			SUBTYPES = new List<string>(new string[] {"SG_DOCK_TRADE", "SG_DOCK_EQUIP", "SG_DOCK_GONER", "SG_DOCK_PIRATES", "SG_DOCK_KHAAK", "SG_DOCK_HQ"});
		}

		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			TDockLoader tl = new TDockLoader();
			m_docks = tl.Load(stream);

			bool useStringSubtype;
			// The first dock sets the format for the whole file. A subtype of "3" is an integer,
			// so subtypes stay numeric, while "SG_DOCK_HQ" switches to string subtypes. An empty
			// file falls back to the data format's major version, where 4 or above means strings.
			if (m_docks.Count > 0) {
				useStringSubtype = !Conversion.IsInteger(m_docks[0].subtype);
			} else {
				useStringSubtype = (int)m_container.editor.settings.dataFormat.major >= 4;
			}

			Init(useStringSubtype, false);

			return m_docks.ConvertToTObject();
		}
		public override void SaveFile(string fileName, Stream stream)
		{
			TDockWriter tw = new TDockWriter();
			tw.initialText = m_container.fileStartingComment;

			tw.Write(stream, m_docks);
		}

		protected override TObject CreateNewObject(int where)
		{
			// A new dock takes the list's version, so it passes the same version check that pasted
			// docks must pass.
			TDock newf = new TDock(m_docks.version);
			m_docks.Insert(where, newf);
			return newf;
		}
		protected override void DeleteObject(TObjects.TObject o)
		{
			m_docks.Remove((TDock)o);
		}

		protected override bool OnCanPasteObject(TObject o)
		{
			// Only docks of the loaded list's version can be pasted. This keeps the 'as' cast in
			// OnPasteObject from giving null.
			return (o is TDock) && (o.version == m_docks.version);
		}
		protected override TObject OnPasteObject(TObjects.TObject o, int where)
		{
			TDock newf = o as TDock;
			m_docks.Insert(where, newf);
			return newf;
		}

		private TDock currentDock {
			get {
				return  (TDock)currentObject;
			}
		}

		/// <summary>
		/// Each row binds a label and a value type to a named field of f. FactoryView calls this
		/// too, so a change here shows in both views.
		/// </summary>
		protected void ShowDockProperties(TDock f)
		{
			AddProperty(new ObjectProperty("Fly-by sound", ObjectPropertyType.Integer), f, "flyBySound");
			AddProperty(new ObjectProperty("Docking distance", ObjectPropertyType.Distance), f, "dockingDistance");
			AddProperty(new ObjectProperty("Rendezvous distance", ObjectPropertyType.Distance), f, "randezvousDistance");
			AddProperty(new ObjectProperty("Sound volume", ObjectPropertyType.Integer), f, "soundVolume");
			AddProperty(new ObjectProperty("Scene", ObjectPropertyType.String), f, "modelScene");
			AddProperty(new ObjectProperty("Internal scene", ObjectPropertyType.String), f, "internalScene");
			AddProperty(PROP_RACE, f, "race");
			AddProperty(new ObjectProperty("Explosion effect", ObjectPropertyType.Integer), f, "effectExplosion");
			AddProperty(new ObjectProperty("Body explosion definition", ObjectPropertyType.Integer), f, "bodyExplosionDeffinition");
			AddProperty(new ObjectProperty("Shield recharge rate", ObjectPropertyType.Integer), f, "shieldRechargeRate");
			AddProperty(ObjectWithIconView.PROP_ICON, f, "icon");
		}
			
		protected override void ShowObject()
		{
			TDock f = currentDock;

			// Updates are batched, and the grid is cleared so that rows from the previous object
			// don't remain.
			propView.BeginUpdate();
			propView.Items.Clear();

			ShowObjectBegin(f);
			ShowDockProperties(f);
			ShowObjectEnd(f);

			propView.EndUpdate();

			ShowDescription();
			ShowIcon(f.icon);
		}
		protected override bool IsValidIconName(string name)
		{
			// Only icon names with this prefix are valid for docks.
			return name.StartsWith("ICON_TRG_ST_");
		}

		protected List<string> SUBTYPES;
		protected override IList<string> GetPossibleValues(ObjectProperty prop)
		{
			if (prop == PROP_SUBTYPE) {
				return SUBTYPES;
			} else {
				return base.GetPossibleValues(prop);
			}
		}
		protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			if (prop == PROP_SUBTYPE) {
				// IndexOf gives -1 for a name that isn't in SUBTYPES, such as a numeric subtype,
				// and that reports failure to the caller.
				index = SUBTYPES.IndexOf(Convert.ToString(value));
				return index != -1;
			} else {
				return base.ConvertValueToListIndex(prop, value, ref index);
			}
		}
		protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			if (prop == PROP_SUBTYPE) {
				return SUBTYPES[index];
			} else {
				return base.ConvertListIndexToValue(prop, index);
			}
		}

		protected override List<GroupingInfo> GetGroupingInfo()
		{
			// Docks can be grouped by race, and FactoryView appends its size grouping to this
			// list.
			return new List<GroupingInfo>(new GroupingInfo[] {
				new GroupingInfo("race", "Race", true)
			});
		}
		public override string GetObjectGroup(TObject o, string groupID)
		{
			if (groupID == "race") {
				// The stored race ID is turned into a race name for the group title.
				return m_commonValues.raceNames.GetRaceFromID(((TDock)o).race);
			} else {
				return base.GetObjectGroup(o, groupID);
			}
		}
	}
}
