/*
 * Defines the bullet record of the type data and how it is read and written. TWeaponBase holds
 * fields shared by weapon types, and TBullet adds bullet fields in three format versions, 47, 53
 * and 55, each appending fields to the one before. TBulletLoader reads the fields in file order
 * through the base loader's named value readers. TBulletWriter writes them back in exactly the
 * same order as semicolon-terminated values, so the two must change together. Fields added in
 * versions 53 and 55 are read and written only when the object's version is at least that number.
 */
using GALRALIX.X2Core;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
	public class TWeaponBase : TObject
	{
		public int lifetime;
		public int speed;
		public int effectTrail;
		public int effectImpact;
		public int effectLaunch;
		public int engineTrail;
		public int soundAmbient;
		public int soundVolumeMin;
		public int soundVolumeMax;

		public TWeaponBase(int version)
			: base(version)
		{
		}
	}

	public class TBullet : TWeaponBase
	{
		#region Constants

		public const int VERSION_X3AP = 55;
		public const int VERSION_X3TC = 53;
		public const int VERSION_X3R = 47;

		#endregion
		#region Fields

		public int shieldDamage;
		public int energyUsed;
		public Vector3<int> color;
		public Vector3<float> rapidBox;
		public int hullDamage;
		public int soundImpact;
		public BulletFlags flags;

		// VERSION 53 ++ X3TC, X3AP
		public int launchDelay;
		public int reduceTargetSpeedPercent;
		public int reduceTargetSpeedDuration;
		public int targetWeaponDrain;
		public int damageOverTimeEnergy;
		public int damageOverTimeDuration;
		public int fragmentBulletIndex;
		public int numOfFragments;
		public int chargedEnergyAmplifier;
		public int chargedSizeAmplifier;

		// VERSION 55 ++ X3AP
		public int oosShieldDamage;
		public int oosHullDamage;

		#endregion
		#region Properties

		/// <summary>
		/// Stores its value in the volume member inherited from TObject rather than in a field of
		/// its own.
		/// </summary>
		public int ammunitionIndex { get { return volume; } set { volume = value; } }

		#endregion
		#region Constructors

		public TBullet(int version)
			: base(version)
		{
		}

		#endregion
	}

	public class TBulletLoader : TObjectLoader<TBullet>
	{
		public TBulletLoader()
		{
			// These match VERSION_X3R, VERSION_X3TC and VERSION_X3AP.
			supportedVersions = new int[] { 47, 53, 55 };
		}

		protected override TBullet OnLoadObject(int objectIndex)
		{
			TBullet result = new TBullet(version);

			LoadTObjectBegin(result);

			result.shieldDamage = LoadIntVal("shieldDamage");
			result.energyUsed = LoadIntVal("energyUsed");
			result.soundImpact = LoadIntVal("soundImpact");
			result.lifetime = LoadIntVal("lifetime");
			result.speed = LoadIntVal("speed");
			result.flags = (BulletFlags)LoadIntVal("flags");
			// The values are read as r, g, b into x, y, z, which is the order the writer emits
			// them.
			result.color = new Vector3<int>(LoadIntVal("r"), LoadIntVal("g"), LoadIntVal("b"));
			// Width, height and length go into x, y and z and are written back in that order as
			// floats.
			result.rapidBox = new Vector3<float>(LoadFloatVal("width"), LoadFloatVal("height"), LoadFloatVal("length"));
			result.effectTrail = LoadIntVal("effectTrail");
			result.effectImpact = LoadIntVal("effectImpact");
			result.effectLaunch = LoadIntVal("effectLaunch");
			result.hullDamage = LoadIntVal("hullDamage");
			result.engineTrail = LoadIntVal("engineTrail");
			result.soundAmbient = LoadIntVal("soundAmbient");
			result.soundVolumeMin = LoadIntVal("soundVolumeMin");
			result.soundVolumeMax = LoadIntVal("soundVolumeMax");
			// A version 53 record carries ten more values, and a version 55 record adds two after
			// those.
			if (version >= TBullet.VERSION_X3TC)
			{
				result.launchDelay = LoadIntVal("launchDelay");
				result.reduceTargetSpeedPercent = LoadIntVal("targetSpeedReducePercent");
				result.reduceTargetSpeedDuration = LoadIntVal("targetSpeedReduceDuration");
				result.targetWeaponDrain = LoadIntVal("targetWeaponDrain");
				result.damageOverTimeEnergy = LoadIntVal("energy");
				result.damageOverTimeDuration = LoadIntVal("duration");
				// The value read under the name "isFragmentationBullet" is kept in
				// fragmentBulletIndex.
				result.fragmentBulletIndex = LoadIntVal("isFragmentationBullet");
				result.numOfFragments = LoadIntVal("numOfFragments");
				result.chargedEnergyAmplifier = LoadIntVal("chargedEnergyAmplifier");
				result.chargedSizeAmplifier = LoadIntVal("chargedSizeAmplifier");
			}
			if (version >= TBullet.VERSION_X3AP)
			{
				result.oosShieldDamage = LoadIntVal("oosShieldDamage");
				result.oosHullDamage = LoadIntVal("oosHullDamage");
			}

			LoadTObjectEnd(result);

			return result;
		}
	}

	public class TBulletWriter : TObjectWriter<TBullet>
	{
		protected override void OnWriteObject(TextWriter wr, TBullet b)
		{
			WriteTObjectBegin(b);

			wr.Write(b.shieldDamage);
			wr.Write(b.energyUsed);
			wr.Write(b.soundImpact);
			wr.Write(b.lifetime);
			wr.Write(b.speed);
			// Flags are written as their integer value, matching the int cast on load.
			wr.Write((int)b.flags);
			wr.Write(b.color.x);
			wr.Write(b.color.y);
			wr.Write(b.color.z);
			wr.Write(b.rapidBox.x);
			wr.Write(b.rapidBox.y);
			wr.Write(b.rapidBox.z);
			wr.Write(b.effectTrail);
			wr.Write(b.effectImpact);
			wr.Write(b.effectLaunch);
			wr.Write(b.hullDamage);
			wr.Write(b.engineTrail);
			wr.Write(b.soundAmbient);
			wr.Write(b.soundVolumeMin);
			wr.Write(b.soundVolumeMax);
			if (b.version >= TBullet.VERSION_X3TC)
			{
				wr.Write(b.launchDelay);
				wr.Write(b.reduceTargetSpeedPercent);
				wr.Write(b.reduceTargetSpeedDuration);
				wr.Write(b.targetWeaponDrain);
				wr.Write(b.damageOverTimeEnergy);
				wr.Write(b.damageOverTimeDuration);
				wr.Write(b.fragmentBulletIndex);
				wr.Write(b.numOfFragments);
				wr.Write(b.chargedEnergyAmplifier);
				wr.Write(b.chargedSizeAmplifier);
			}
			// The version stored on the object decides which optional fields are written, just as
			// the loader's version decided which were read.
			if (b.version >= TBullet.VERSION_X3AP)
			{
				wr.Write(b.oosShieldDamage);
				wr.Write(b.oosHullDamage);
			}

			WriteTObjectEnd(b);
			// The line break ends the record, so each bullet takes exactly one line.
			wr.WriteLine();
		}
	}
}
