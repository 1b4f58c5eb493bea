/*
 * Edits a list of backgrounds in the shared object view. LoadFile reads the stream with the
 * backgrounds loader and keeps the typed list; the create, delete, paste and save overrides then
 * change or write that list. A paste is accepted only for a background of the same version as the
 * loaded list. ShowObject lists the image as a string and every name in FIELDS as an integer
 * property.
 */
using System.IO;

using GALRALIX.X3E.ObjectProperties;
using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Displays TBackgrounds.
	/// </summary>
	internal class BackgroundView : ObjectView
	{
		/// <summary>
		/// Each name is used both as the property caption and as the field argument to AddProperty;
		/// the array order is the display order.
		/// </summary>
		private static readonly string[] FIELDS = { "unk1", "unk2", "unk3", "fogData1", "fogData2", "fogData3", "fogData4",
			"fogData5", "fogData6", "fogData7", "fogData8", "fogDensity", "unk4", "unk5", "unk6", "unk7", "fadeoutStart",
			"fadeoutStop", "numParticles", "colorRed", "colorGreen", "colorBlue" };

		private TObjectList<TBackground> m_backgrounds;

		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			m_backgrounds = new TBackgroundsLoader().Load(stream);
			// The base view receives the converted TObject list, while the typed list is kept for
			// the editing and saving overrides below.
			return m_backgrounds.ConvertToTObject();
		}

		public override void SaveFile(string fileName, Stream stream)
		{
			TBackgroundsWriter writer = new TBackgroundsWriter();
			// The container's file starting comment is handed to the writer as its initial text.
			writer.initialText = m_container.fileStartingComment;
			writer.Write(stream, m_backgrounds);
		}

		protected override TObject CreateNewObject(int where)
		{
			// A new background takes the loaded list's version, which is also what
			// OnCanPasteObject compares against.
			TBackground b = new TBackground(m_backgrounds.version);
			m_backgrounds.Insert(where, b);
			return b;
		}

		protected override void DeleteObject(TObject o)
		{
			m_backgrounds.Remove((TBackground)o);
		}

		protected override bool OnCanPasteObject(TObject o)
		{
			// Both the type and the version must match, so a background from a list of another
			// version is refused.
			return o is TBackground && o.version == m_backgrounds.version;
		}

		protected override TObject OnPasteObject(TObject o, int where)
		{
			TBackground b = (TBackground)o;
			m_backgrounds.Insert(where, b);
			return b;
		}

		// The colour's green and blue parts are stored in the volume and player value fields, so ShowObjectEnd is not used.
		protected override void ShowObject()
		{
			TBackground b = (TBackground)currentObject;
			propView.BeginUpdate();
			propView.Items.Clear();
			ShowObjectBegin(b);
			AddProperty(new ObjectProperty("Image", ObjectPropertyType.String), b, "image");
			foreach (string field in FIELDS)
			{
				AddProperty(new ObjectProperty(field, ObjectPropertyType.Int), b, field);
			}
			propView.EndUpdate();
			ShowDescription();
		}
	}
}
