/*
 * Holds one missile entry's values on top of TWeaponBase and passes its version to the base;
 * TMissileLoader lists the two constants as its supported versions.
 */
namespace GALRALIX.X3E.TObjects
{
	public class TMissile : TWeaponBase
	{
		public const int VERSION_X3R = 49;
		public const int VERSION_X3TC = 50;

		public int acceleration;

		public int soundLaunch;

		public int collisionType;
		public int damage;
		public int blastRadius;

		public int effectTrial;
		public int effectGlow;

		public int soundExplosion;

		public int effectExplosion;
		public int fireRate;

		public string icon;
		public string sceneFile;

		public int flags;
		public TMissile(int version)
			: base(version)
		{
		}
	}
}
