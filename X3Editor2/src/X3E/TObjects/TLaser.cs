/*
 * Reads and writes laser entries of the game's type files. The loader accepts versions 47, 49 and
 * 50 and builds one TLaser per entry: the common start via LoadTObjectBegin, then its six own
 * fields in a fixed order, then the common end. The writer emits the same fields in the same
 * order, so any change to the order on one side needs the same change on the other.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TLaser : TObject
    {
        public int rateOfFire;
        public int sound;
        public int projectileIndex;
        public int energy;
        public int chargeRate;
        public string icon;

        public TLaser(int version) : base(version) { }
    }

    public class TLaserLoader : TObjectLoader<TLaser>
    {
        public TLaserLoader()
        {
            supportedVersions = new int[] { 47, 49, 50 };
        }

        protected override TLaser OnLoadObject(int objectIndex)
        {
            TLaser l = new TLaser(version);
            LoadTObjectBegin(l);
            l.rateOfFire = LoadIntVal("rateOfFire");
            l.sound = LoadIntVal("sound");
            l.projectileIndex = LoadIntVal("projectileIndex");
            l.energy = LoadIntVal("energy");
            l.chargeRate = LoadIntVal("chargeRate");
            l.icon = LoadIdent("icon");
            LoadTObjectEnd(l);
            return l;
        }
    }

    public class TLaserWriter : TObjectWriter<TLaser>
    {
        protected override void OnWriteObject(TextWriter wr, TLaser l)
        {
            WriteTObjectBegin(l);
            wr.Write(l.rateOfFire);
            wr.Write(l.sound);
            wr.Write(l.projectileIndex);
            wr.Write(l.energy);
            wr.Write(l.chargeRate);
            WriteSafeString(l.icon);
            WriteTObjectEnd(l);
            wr.WriteLine();
        }
    }
}
