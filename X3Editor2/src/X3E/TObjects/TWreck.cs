/*
 * Reads and writes wreck entries for versions 47, 49 and 50. After the common start come three
 * identifiers, which the writer puts back as safe strings in the same order, followed by the
 * common end and a line break.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TWreck : TObject
    {
        public string unk1;
        public string unk2;
        public string unk3;

        public TWreck(int version) : base(version) { }
    }

    public class TWreckLoader : TObjectLoader<TWreck>
    {
        public TWreckLoader()
        {
            supportedVersions = new int[] { 47, 49, 50 };
        }

        protected override TWreck OnLoadObject(int objectIndex)
        {
            TWreck w = new TWreck(version);
            LoadTObjectBegin(w);
            w.unk1 = LoadIdent("unk1");
            w.unk2 = LoadIdent("unk2");
            w.unk3 = LoadIdent("unk3");
            LoadTObjectEnd(w);
            return w;
        }
    }

    public class TWreckWriter : TObjectWriter<TWreck>
    {
        protected override void OnWriteObject(TextWriter wr, TWreck w)
        {
            WriteTObjectBegin(w);
            WriteSafeString(w.unk1);
            WriteSafeString(w.unk2);
            WriteSafeString(w.unk3);
            WriteTObjectEnd(w);
            wr.WriteLine();
        }
    }
}
