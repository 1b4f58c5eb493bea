/*
 * Holds the fields of a dock object as plain public members on top of TObject; the constructor
 * passes the version straight to the base class.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace GALRALIX.X3E.TObjects
{
    public class TDock : TObject
    {
        public int flyBySound;
        public float dockingDistance;
        public float randezvousDistance;
        public int soundVolume;

        public string modelScene;
        public string internalScene;

        public int race;
        public int effectExplosion;
        public int bodyExplosionDeffinition;
        public int shieldRechargeRate;

        public string icon;

        public TDock(int version)
            : base(version)
        {
        }
    }
}
