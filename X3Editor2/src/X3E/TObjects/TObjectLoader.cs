/*
 * Reads a T-file of records into a TObjectList. Load opens a Tokenizer over the file or stream,
 * reads the version and record count, each ending in a semicolon, and rejects versions not in
 * supportedVersions, which each subclass sets in its constructor. It then calls the subclass's
 * OnLoadObject once per record; those build a record with LoadTObjectBegin, their own fields, and
 * LoadTObjectEnd, in the order TObjectWriter uses. After the loop, the tokenizer is disposed and a
 * file opened by name is closed.
 */
using System;
using System.Text;
using GALRALIX.X2Core.Text;
using System.IO;
using GALRALIX.X2Core.StringResources;
using GALRALIX.X2Core.X2FD;

namespace GALRALIX.X3E.TObjects
{
    public abstract class TObjectLoader<T> : TextLoader, ITFileLoader where T : TObject
    {
        private Stream m_file;
        /// <summary>
        /// True only when this loader opened the file from a name, so a stream passed in by the
        /// caller is left open.
        /// </summary>
        private bool m_closeFile;
        protected int version;
        protected int numRecords;
        protected int[] supportedVersions;

        protected abstract T OnLoadObject(int objectIndex);

        public TObjectLoader() { }

        private void BeginLoad(string fileName)
        {
            m_file = GALRALIX.X2Core.X2FD.File.Open(fileName);
            m_closeFile = true;
            BeginLoad(m_file);
        }

        private void BeginLoad(Stream stream)
        {
            this.stream = new Tokenizer(Tokenizer.ParseFlags.defaultTFile);
            this.stream.Open(stream);

            version = LoadIntVal("Version");
            numRecords = LoadIntVal("Number of records");
            // The version is checked after both header values are read, so a malformed count is
            // reported before an unsupported version.
            CheckVersion(version);
        }

        private void CheckVersion(int version)
        {
            // A subclass that never set supportedVersions fails here with an ApplicationException
            // naming its type.
            if (supportedVersions == null || supportedVersions.Length == 0)
            {
                throw new ApplicationException(string.Format("No supported versions are set in {0}.", this.GetType().FullName));
            }
            foreach (int v in supportedVersions)
            {
                if (v == version)
                {
                    return;
                }
            }
            throw DocumentVersionNotSupportedException.Create(version, supportedVersions);
        }

        private void EndLoad()
        {
            Dispose();
            if (m_closeFile)
            {
                m_file.Close();
            }
        }

        #region ITFileLoader Members

        TObjectList<TObject> ITFileLoader.Load(System.IO.Stream stream)
        {
            return Load(stream).ConvertToTObject();
        }

        #endregion

        public TObjectList<T> Load(string fileName)
        {
            BeginLoad(fileName);
            return Load();
        }

        public TObjectList<T> Load(System.IO.Stream stream)
        {
            BeginLoad(stream);
            return Load();
        }

        private TObjectList<T> Load()
        {
            TObjectList<T> list = new TObjectList<T>(version, numRecords);
            T ret;
            int i = 0;
            try
            {
                for (i = 0; i < numRecords; i++)
                {
                    ret = OnLoadObject(i);
                    // index is set from the loop position, overwriting anything OnLoadObject set.
                    ret.index = i;
                    list.Add(ret);
                }
            }
            catch (System.Exception ex)
            {
                // Wraps any failure with the zero-based record number, e.g. "Error loading object
                // 3"; the finally block still closes the tokenizer and file.
                throw new ApplicationException(
                    string.Format("Error loading object {0}:\n\n{1}", i, ex.Message), ex);
            }
            finally
            {
                EndLoad();
            }
            return list;
        }

        protected void LoadTObjectBegin(TObject o)
        {
            // LoadIdent accepts a lone semicolon as an empty value.
            o.bodyFile = LoadIdent("bodyFile");
            o.pictureID = LoadIntVal("pictureID");
            o.rotation.x = LoadFloatVal("rotation.x");
            o.rotation.y = LoadFloatVal("rotation.y");
            o.rotation.z = LoadFloatVal("rotation.z");
            o.subtype = LoadVal("subtype");
            // The number read is a string id, resolved through Program.stringResources with 17 as
            // the first argument.
            o.name = Program.stringResources.GetString(17, LoadIntVal("description"));
        }

        protected void LoadTObjectEnd(TObject o)
        {
            o.volume = LoadIntVal("volume");
            o.relativeValue = LoadIntVal("relativeValue");
            o.priceModifier1 = LoadIntVal("priceModifier1");
            o.priceModifier2 = LoadIntVal("priceModifier2");
            o.size = (WareSize)LoadIntVal("size");
            o.relativeValuePlayer = LoadIntVal("relativeValuePlayer");
            o.minimumNotoriety = LoadIntVal("minimumNotoriety");
            o.videoID = LoadIntVal("videoID");
            o.skinIndex = LoadIntVal("skinIndex");
            o.id = LoadIdent("id");
        }
    }
}
