using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Do = GALRALIX.X3E.ObjectProperties;
using to = GALRALIX.X3E.TObjects;
using GALRALIX.X3E;

namespace GALRALIX.X3E.TFileEditor
{
    /// <summary>
    /// Holds a grouping id, its display name and whether it is the default grouping for sorted
    /// items; the two-argument constructor leaves isDefault false.
    /// </summary>
    struct GroupingInfo
    {
        /// <summary>
        /// Gruping ID for example "S1" or "Type"
        /// </summary>
        public string id;
        /// <summary>
        /// Display Name for example "Sector 1" or "Type"
        /// </summary>
        public string name;
        /// <summary>
        /// Is This the default grouping for sorted items
        /// </summary>
        public bool isDefault;

        public GroupingInfo(string id, string name)
        {
            this.id = id;
            this.name = name;
            this.isDefault = false;
        }
        public GroupingInfo(string id, string name , bool isDefault )
        {
            this.id = id;
            this.name = name;
            this.isDefault = isDefault;
        }
    }
    
    
	class WreckView : ObjectView 
	{
		/// <summary>
		/// Typed wreck list set by LoadFile; saving, creating, deleting and pasting all use it, so
		/// they need a file loaded first, or m_objects is null.
		/// </summary>
		to.TObjectList<to.TWreck> m_objects;

		#region File

		protected override to.TObjectList<to.TObject> LoadFile(string fileName, Stream stream)
		{
			var loader = new to.TWreckLoader();
			// The typed list is kept for writing and editing, while its TObject conversion is
			// returned to the base view.
			m_objects = loader.Load(stream);
			return m_objects.ConvertToTObject();

		}

		public override void SaveFile(string fileName, Stream stream)
		{
			var writer = new to.TWreckWriter();
			writer.initialText = this.m_container.fileStartingComment;
			writer.Write(stream, m_objects);
		}
        #endregion

        #region Objects
        protected override to.TObject CreateNewObject(int where)
        {
            // A new wreck takes the list's version, so it also passes the version check in
            // OnCanPasteObject.
            var o = new to.TWreck(m_objects.version);
            m_objects.Insert(where, o);
            return o;
        }
		protected override void DeleteObject(to.TObject o)
		{
			// The cast throws if o is not a TWreck.
			m_objects.Remove((to.TWreck)o);
		}
		
		protected override bool OnCanPasteObject(to.TObject o)
		{
			// Only wrecks of the same version as the loaded list can be pasted.
			return o is to.TWreck && o.version == m_objects.version;
		}

		protected override to.TObject OnPasteObject(to.TObject o, int where)
		{
			// The 'as' cast gives null for a non-wreck, so this depends on OnCanPasteObject having
			// accepted o.
			var tWreck = o as to.TWreck;
			m_objects.Insert(where, tWreck);
			return tWreck;

		}
				
		#endregion

		#region Display
		to.TWreck currenTWreck { get { return (to.TWreck)currentObject; } }

		protected override void ShowObject()
		{
			var o = currenTWreck;
			propView.BeginUpdate();
			propView.Items.Clear();

			ShowObjectBegin(o);
			// Each row binds a field by its name string, shown as a plain string property;
			// ShowObjectBegin and ShowObjectEnd surround these rows.
			AddProperty(new Do.ObjectProperty("Unk 1", Do.ObjectPropertyType.String), o, "unk1");
			AddProperty(new Do.ObjectProperty("Unk 2", Do.ObjectPropertyType.String), o, "unk2");
			AddProperty(new Do.ObjectProperty("Unk 3", Do.ObjectPropertyType.String), o, "unk3");
			ShowObjectEnd(o);
			propView.EndUpdate();
			ShowDescription();
		}


		#endregion
	}

	#region Object Descriptor
	internal class WreckViewDecriptor : ITFileViewDescriptor
	{
		public bool CanLoadFile(string fileName)
		{
            // Only the file name without its extension is checked, so any extension is accepted if
            // the name contains "Wrecks".
            return MyString.Contains(Path.GetFileNameWithoutExtension(fileName), "Wrecks", true);
		}

		public ITFileViewInstance CreateInstance()
		{
			return new WreckView();
		}
	}
	#endregion
}
