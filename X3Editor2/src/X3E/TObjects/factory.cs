/*
 * Extends the dock fields with a factory size, passing the version to TDock.
 */
using System.Windows.Forms;
using Microsoft.Win32;
namespace GALRALIX.X3E.TObjects
{
    public class TFactory : TDock
    {
        public int factorySize;

        public TFactory(int version)
            : base(version)
        {
        }
    }
}
