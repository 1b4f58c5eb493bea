/*
 * Edits a list of cockpits in the shared object view, in the same way as the other typed views.
 * LoadFile keeps the typed list from the cockpit loader, and the create, delete, paste and save
 * overrides work on that list. Pasting accepts only a cockpit whose version equals the list's.
 * ShowObject adds the model scene and laser mask between the common opening and closing
 * properties.
 */
using System.IO;

using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Displays TCockpits.
	/// </summary>
	internal class CockpitView : ObjectView
	{
		private TObjectList<TCockpit> m_cockpits;

		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			m_cockpits = new TCockpitLoader().Load(stream);
			return m_cockpits.ConvertToTObject();
		}

		public override void SaveFile(string fileName, Stream stream)
		{
			TCockpitWriter writer = new TCockpitWriter();
			writer.initialText = m_container.fileStartingComment;
			writer.Write(stream, m_cockpits);
		}

		protected override TObject CreateNewObject(int where)
		{
			// The new cockpit gets the list's version, so it passes the paste version check used
			// for this list.
			TCockpit c = new TCockpit(m_cockpits.version);
			m_cockpits.Insert(where, c);
			return c;
		}

		protected override void DeleteObject(TObject o)
		{
			m_cockpits.Remove((TCockpit)o);
		}

		protected override bool OnCanPasteObject(TObject o)
		{
			return o is TCockpit && o.version == m_cockpits.version;
		}

		protected override TObject OnPasteObject(TObject o, int where)
		{
			TCockpit c = (TCockpit)o;
			m_cockpits.Insert(where, c);
			return c;
		}

		protected override void ShowObject()
		{
			TCockpit c = (TCockpit)currentObject;
			propView.BeginUpdate();
			propView.Items.Clear();
			ShowObjectBegin(c);
			AddProperty(new ObjectProperty("Model scene", ObjectPropertyType.String), c, "modelScene");
			AddProperty(new ObjectProperty("Laser mask", ObjectPropertyType.Int), c, "laserMask");
			// The common closing properties follow the two cockpit fields.
			ShowObjectEnd(c);
			propView.EndUpdate();
			ShowDescription();
		}
	}
}
