/*
 * Edits factory records in the same way DockView edits docks, but over its own m_factories list,
 * read by TFactoryLoader and written by TFactoryWriter. ShowObject shows every dock field and then
 * adds a factory size row. That row's stored integer is shown as a size name through two parallel
 * lists. Grouping adds a size grouping to the inherited race grouping.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	class FactoryView : DockView
	{
		/// <summary>
		/// FACTORY_SIZE_NAMES and FACTORY_SIZE_VALS are parallel: the name at index i stands for
		/// the value at index i, so both lists must keep the same length and order.
		/// </summary>
		private List<string> FACTORY_SIZE_NAMES = new List<string>(new string[] {
				"Normal", "Medium", "Large", "Extra large"});
		private List<int> FACTORY_SIZE_VALS = new List<int>(new int[] {
				1, 2, 5, 10});
		
		private TObjectList<TFactory> m_factories;

		public FactoryView()
		{
			// This runs after the DockView constructor, so this list replaces the dock subtypes.
			SUBTYPES = new List<string>(new string[] {"SG_FAC_SHIP", "SG_FAC_TECH", "SG_FAC_BIO", "SG_FAC_FOOD",
				"SG_FAC_POWER", "SG_FAC_MINE", "SG_FAC_COMPLEX", "SG_FAC_CCKIT", "SG_FAC_STORAGE"});
		}

		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			TFactoryLoader tl = new TFactoryLoader();
			m_factories = tl.Load(stream);

			bool useStringSubtype;
			// The same rule as in DockView applies: the first factory's subtype decides, and an
			// empty file falls back to the data format version.
			if (m_factories.Count > 0) {
				useStringSubtype = !Conversion.IsInteger(m_factories[0].subtype);
			} else {
				useStringSubtype = (int)m_container.editor.settings.dataFormat.major >= 4;
			}

			Init(useStringSubtype, false);

			return m_factories.ConvertToTObject();
		}
		public override void SaveFile(string fileName, Stream stream)
		{
			TFactoryWriter tw = new TFactoryWriter();
			tw.initialText = m_container.fileStartingComment;

			tw.Write(stream, m_factories);
		}
		protected override TObject CreateNewObject(int where)
		{
			TFactory newf = new TFactory(m_factories.version);
			m_factories.Insert(where, newf);
			return newf;
		}
		protected override void DeleteObject(TObjects.TObject o)
		{
			m_factories.Remove((TFactory)o);
		}

		protected override bool OnCanPasteObject(TObject o)
		{
			return (o is TFactory) && (o.version == m_factories.version);
		}
		protected override TObject OnPasteObject(TObjects.TObject o, int where)
		{
			TFactory newf = o as TFactory;
			m_factories.Insert(where, newf);
			return newf;
		}

		private TFactory currentFactory {
			get {
				return (TFactory)currentObject;
			}
		}
		/// <summary>
		/// The size is stored as an integer but edited as a name picked from FACTORY_SIZE_NAMES.
		/// </summary>
		private static readonly ObjectProperty PROP_FAC_SIZE = new ObjectProperty("Factory size", ObjectPropertyType.Integer, ObjectPropertyType.Name);

		protected override void ShowObject()
		{
			TFactory f = currentFactory;

			propView.BeginUpdate();
			propView.Items.Clear();

			ShowObjectBegin(f);
			// A TFactory is accepted where ShowDockProperties takes a TDock, so all the dock
			// fields appear before the size.
			ShowDockProperties(f);
			AddProperty(PROP_FAC_SIZE, f, "factorySize");
			ShowObjectEnd(f);

			propView.EndUpdate();

			ShowDescription();
			ShowIcon(f.icon);
		}

		protected override IList<string> GetPossibleValues(ObjectProperty prop)
		{
			if (prop == PROP_FAC_SIZE) {
				return FACTORY_SIZE_NAMES;
			} else {
				return base.GetPossibleValues(prop);
			}
		}
		protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
		{
			if (prop == PROP_FAC_SIZE) {
				// A stored 5 maps to index 2, "Large". An unlisted value such as 3 gives -1 and
				// reports failure.
				index = FACTORY_SIZE_VALS.IndexOf(Convert.ToInt32(value));
				return index != -1;
			} else {
				return base.ConvertValueToListIndex(prop, value, ref index);
			}
		}
		protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
		{
			if (prop == PROP_FAC_SIZE) {
				// Index 3 gives back 10, which is the value stored in the record.
				return FACTORY_SIZE_VALS[index];
			} else {
				return base.ConvertListIndexToValue(prop, index);
			}
		}

		protected override List<GroupingInfo> GetGroupingInfo()
		{
			// The list starts from the race grouping and appends size, so both groupings are
			// offered.
			List<GroupingInfo> res = base.GetGroupingInfo();
			res.Add(new GroupingInfo("factorySize", "Factory size"));
			return res;
		}
		public override string GetObjectGroup(TObject o, string groupID)
		{
			if (groupID == "factorySize") {
				int v = ((TFactory)o).factorySize;
				int i = FACTORY_SIZE_VALS.IndexOf(v);
				// A listed size gets its name, so 10 becomes "Extra large". An unlisted size is
				// grouped under its number as text.
				return (i >= 0) ? FACTORY_SIZE_NAMES[i] : v.ToString();
			} else {
				return base.GetObjectGroup(o, groupID);
			}
		}
	}
}
