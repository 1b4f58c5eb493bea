/*
 * Reads and writes shield entries for versions 47, 49 and 50. The fields are the common start,
 * capacity, power input, hit effect, efficiency and the common end. The loader and writer keep
 * this order in step.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TShield : TObject
    {
        public int capacity;
        public int powerInput;
        public int hitEffect;
        public float efficiency;

        public TShield(int version) : base(version) { }
    }

    public class TShieldLoader : TObjectLoader<TShield>
    {
        public TShieldLoader()
        {
            supportedVersions = new int[] { 47, 49, 50 };
        }

        protected override TShield OnLoadObject(int objectIndex)
        {
            TShield s = new TShield(version);
            LoadTObjectBegin(s);
            s.capacity = LoadIntVal("capacity");
            s.powerInput = LoadIntVal("powerInput");
            s.hitEffect = LoadIntVal("hitEffect");
            s.efficiency = LoadFloatVal("efficiency");
            LoadTObjectEnd(s);
            return s;
        }
    }

    public class TShieldWriter : TObjectWriter<TShield>
    {
        protected override void OnWriteObject(TextWriter wr, TShield s)
        {
            WriteTObjectBegin(s);
            wr.Write(s.capacity);
            wr.Write(s.powerInput);
            wr.Write(s.hitEffect);
            // Efficiency, the only float field, goes through WriteFloatOrZero rather than wr.Write
            // like the integer fields.
            WriteFloatOrZero(s.efficiency);
            WriteTObjectEnd(s);
            wr.WriteLine();
        }
    }
}
