/*
 * Writes each TSpecial as the shared leading fields, its model scene ("0" when empty), the shared
 * trailing fields, then a line break.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TSpecialWriter : TObjectWriter<TSpecial>
    {
        protected override void OnWriteObject(TextWriter wr, TSpecial sp)
        {
            WriteTObjectBegin(sp);

            WriteSafeString(sp.modelScene);
            
            WriteTObjectEnd(sp);
            wr.WriteLine();
        }
    }
}
