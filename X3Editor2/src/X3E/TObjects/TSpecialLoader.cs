/*
 * Loads TSpecial records from version 47 files only, reading the model scene between the shared
 * leading and trailing fields.
 */
namespace GALRALIX.X3E.TObjects
{
    public class TSpecialLoader : TObjectLoader<TSpecial>
    {
        public TSpecialLoader()
        {
            supportedVersions = new int[]{ 47 };
        }

        protected override TSpecial OnLoadObject(int objectIndex)
        {
            TSpecial sector = new TSpecial(version);
            LoadTObjectBegin(sector);
            sector.modelScene = LoadIdent("modelScene");
            LoadTObjectEnd(sector);
            return sector;
        }
    }
}
