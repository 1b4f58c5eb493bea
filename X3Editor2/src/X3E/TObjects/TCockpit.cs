/*
 * Reads and writes a cockpit record. The loader accepts only the three listed versions and reads
 * the shared TObject header, then the model scene identifier and laser mask, then the shared
 * trailer. The writer emits the same fields in the same order and ends with a line break.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TCockpit : TObject
    {
        public const int VERSION_X3R_1 = 47;
        public const int VERSION_X3R_2 = 49;
        public const int VERSION_X3TC = 51;

        public string modelScene;
        public uint laserMask;

        public TCockpit(int version)
            : base(version)
        {
        }
    }

    public class TCockpitLoader : TObjectLoader<TCockpit>
    {
        public TCockpitLoader()
        {
            supportedVersions = new[] { TCockpit.VERSION_X3R_1, TCockpit.VERSION_X3R_2, TCockpit.VERSION_X3TC };
        }

        protected override TCockpit OnLoadObject(int objectIndex)
        {
            TCockpit r = new TCockpit(version);
            try
            {
                LoadTObjectBegin(r);

                // Fields are read in this order between header and trailer, and OnWriteObject
                // writes them in the same order.
                r.modelScene = LoadIdent("modelScene");
                // The value is read as an int and reinterpreted as uint. In an unchecked context,
                // -1 becomes 0xFFFFFFFF.
                r.laserMask = (uint)LoadIntVal("laserMask");

                LoadTObjectEnd(r);
            }
            catch (System.Exception e)
            {
                // Any failure is rethrown with the cockpit index and the inner message, and the
                // original exception is kept as the inner exception.
                throw new System.ApplicationException(string.Format("Error loading cockpit {0}:\n\n{1}", objectIndex, e.Message), e);
            }
            return r;
        }
    }

    public class TCockpitWriter : TObjectWriter<TCockpit>
    {
        protected override void OnWriteObject(TextWriter wr, TCockpit c)
        {
            WriteTObjectBegin(c);

            WriteSafeString(c.modelScene);
            wr.Write(c.laserMask);

            WriteTObjectEnd(c);
            wr.WriteLine();
        }
    }
}
