/*
 * A ware entry carries only the common fields. Its type is not read from the file but set
 * afterwards by TFileRepository, according to the file it came from. The loader accepts versions
 * 20, 21, 22, 47 and 50.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TWare : TObject
    {
        public WareType type;

        public TWare(int version) : base(version) { }
    }

    public class TWareLoader : TObjectLoader<TWare>
    {
        public TWareLoader()
        {
            supportedVersions = new int[] { 20, 21, 22, 47, 50 };
        }

        protected override TWare OnLoadObject(int objectIndex)
        {
            TWare w = new TWare(version);
            LoadTObjectBegin(w);
            LoadTObjectEnd(w);
            return w;
        }
    }

    public class TWareWriter : TObjectWriter<TWare>
    {
        protected override void OnWriteObject(TextWriter wr, TWare w)
        {
            WriteTObjectBegin(w);
            WriteTObjectEnd(w);
            wr.WriteLine();
        }
    }
}
