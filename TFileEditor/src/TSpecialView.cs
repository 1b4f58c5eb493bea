/*
 * Edits a list of TSpecial records with the same load, edit and save flow as the dock view. It has
 * no subtype setup, icon, or grouping hooks. The property grid shows only the model scene, placed
 * between the base view's opening and closing rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using GALRALIX.X3E.TObjects;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	class TSpecialView : ObjectView
	{
		private TObjectList<TSpecial> m_objects;
		
		protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
		{
			TSpecialLoader tl = new TSpecialLoader();
			m_objects = tl.Load(stream);

			return m_objects.ConvertToTObject();
		}
		public override void SaveFile(string fileName, Stream stream)
		{
			TSpecialWriter tw = new TSpecialWriter();
			tw.initialText = m_container.fileStartingComment;

			tw.Write(stream, m_objects);
		}

		protected override TObject CreateNewObject(int where)
		{
			// A new special takes the list's version, so it matches the version check that pasted
			// records must pass.
			TSpecial news = new TSpecial(m_objects.version);
			m_objects.Insert(where, news);
			return news;
		}
		protected override void DeleteObject(TObjects.TObject o)
		{
			m_objects.Remove((TSpecial)o);
		}

		protected override bool OnCanPasteObject(TObject o)
		{
			// Only specials of the loaded list's version can be pasted. This keeps the 'as' cast
			// in OnPasteObject from giving null.
			return (o is TSpecial) && (o.version == m_objects.version);
		}
		protected override TObject OnPasteObject(TObjects.TObject o, int where)
		{
			TSpecial news = o as TSpecial;
			m_objects.Insert(where, news);
			return news;
		}

		private TSpecial currentSpecial {
			get {
				return  (TSpecial)currentObject;
			}
		}

		protected override void ShowObject()
		{
			TSpecial l = currentSpecial;

			propView.BeginUpdate();
			// The grid is cleared so that rows from the previously shown object don't remain.
			propView.Items.Clear();

			ShowObjectBegin(l);

			AddProperty(new ObjectProperty("Model scene", ObjectPropertyType.String), l, "modelScene");
			
			ShowObjectEnd(l);

			propView.EndUpdate();

			ShowDescription();
		}
	}
}
