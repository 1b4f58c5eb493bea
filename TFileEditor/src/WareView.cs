/*
 * Provides the editor view for ware type files. LoadFile parses the stream with TWareLoader into
 * m_wares, and SaveFile writes that list back after the container's starting comment. Create,
 * delete and paste change m_wares directly, so it has to be loaded first.
 */
using System.IO;

using GALRALIX.X3E.TObjects;

namespace GALRALIX.X3E.TFileEditor
{
    // Displays TWares.
    internal class WareView : ObjectView
    {
        /// <summary>
        /// Null until LoadFile runs.
        /// </summary>
        private TObjectList<TWare> m_wares;

        protected override TObjectList<TObject> LoadFile(string fileName, Stream stream)
        {
            TWareLoader loader = new TWareLoader();
            m_wares = loader.Load(stream);

            return m_wares.ConvertToTObject();
        }

        public override void SaveFile(string fileName, Stream stream)
        {
            TWareWriter writer = new TWareWriter();
            writer.initialText = m_container.fileStartingComment;
            writer.Write(stream, m_wares);
        }

        protected override TObject CreateNewObject(int where)
        {
            TWare ware = new TWare(m_wares.version);
            m_wares.Insert(where, ware);
            return ware;
        }

        protected override void DeleteObject(TObject o)
        {
            m_wares.Remove((TWare)o);
        }

        /// <summary>
        /// Accepts only a TWare whose version equals the loaded file's version.
        /// </summary>
        protected override bool OnCanPasteObject(TObject o)
        {
            return o is TWare && o.version == m_wares.version;
        }

        protected override TObject OnPasteObject(TObject o, int where)
        {
            TWare ware = o as TWare;
            m_wares.Insert(where, ware);
            return ware;
        }
    }
}
