/*
 * Edits a file of shield entries through the ObjectView editor. LoadFile reads the shields with
 * TShieldLoader into m_shields and gives the base class a TObject form of that list. Creating,
 * deleting and pasting change m_shields directly, and SaveFile writes m_shields back with
 * TShieldWriter. Because m_shields starts null, LoadFile must run before any other override.
 */
using System.Collections.Generic;
using System.IO;
using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;
namespace GALRALIX.X3E.TFileEditor
{
    //Note: propView and mainSplitter are defined in the base class
    partial class ShieldView : ObjectView
    {
        /// <summary>
        /// Holds the loaded shields and is the list that SaveFile writes. It is null until LoadFile
        /// runs.
        /// </summary>
        TObjectList<TShield> m_shields = null;
        public ShieldView()
        {
            InitializeComponent();
        }

        protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
        {
            TShieldLoader loader = new TShieldLoader();
            m_shields = loader.Load(stream);
            return m_shields.ConvertToTObject();
        }

        protected override TObject CreateNewObject(int where)
        {
            // A new shield takes the loaded list's version, which it must share to be accepted
            // later by OnCanPasteObject.
            TShield o = new TShield(m_shields.version);
            m_shields.Insert(where, o);
            return o;
        }

        protected override void DeleteObject(TObject o)
        {
            m_shields.Remove((TShield)o);
        }

        protected override void ShowObject()
        {
            propView.Items.Clear();

            ShowObjectBegin(currentObject);
            TShield curShield = (TShield)currentObject;
            // Each call binds a label, with a unit or value type, to the named field of the
            // current shield.
            AddProperty(new ObjectProperty("Capacity", TObjectUnits.UNIT_ENERGY), curShield, "capacity");
            AddProperty(new ObjectProperty("Power drain", TObjectUnits.UNIT_ENERGY), curShield, "powerInput");
            AddProperty(new ObjectProperty("Hit effect", ObjectPropertyType.Integer), curShield, "hitEffect");
            AddProperty(new ObjectProperty("Efficiency", ObjectPropertyType.Float), curShield, "efficiency");
            ShowObjectEnd(currentObject);
            ShowDescription();
        }

        protected override IList<string> GetPossibleValues(ObjectProperty prop)
        {
            return base.GetPossibleValues(prop);
        }

        protected override bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index)
        {
            return base.ConvertValueToListIndex(prop, value, ref index);
        }

        protected override object ConvertListIndexToValue(ObjectProperty prop, int index)
        {
            return base.ConvertListIndexToValue(prop, index);
        }

        public override void SaveFile(string fileName, Stream stream)
        {
            TShieldWriter writer = new TShieldWriter();
            // The file's starting comment is handed to the writer as its initial text.
            writer.initialText = m_container.fileStartingComment;
            writer.Write(stream, m_shields);
        }

        protected override bool OnCanPasteObject(TObject o)
        {
            // Rejects objects that are not shields and shields whose version differs from the
            // loaded list's.
            return o is TShield && o.version == m_shields.version;
        }

        protected override TObject OnPasteObject(TObject o, int where)
        {
            TShield so = o as TShield;
            m_shields.Insert(where, so);
            return so;
        }
    }
}
