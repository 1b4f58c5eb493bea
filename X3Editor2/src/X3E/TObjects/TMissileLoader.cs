/*
 * Reads missile entries for TObjectLoader and lists versions 49 and 50 as supported. Each entry is
 * read field by field in a fixed order between LoadTObjectBegin and LoadTObjectEnd, the same order
 * in which TMissileWriter writes them.
 */
using System;

namespace GALRALIX.X3E.TObjects
{
	public class TMissileLoader : TObjectLoader<TMissile>
	{
		public TMissileLoader():base()
		{
			supportedVersions = new int[] { TMissile.VERSION_X3R, TMissile.VERSION_X3TC };
		}

		protected override TMissile OnLoadObject(int objectIndex)
		{
			try
			{
				return LoadMissile();
			}
			catch (Exception e)
			{
				// Any failure is rethrown with the missile's index added to the message, and the
				// original is kept as the inner exception.
				throw new ApplicationException(String.Format("Error loading missile {0}:\n\n{1}", objectIndex, e.Message), e);
			}
		}

		private TMissile LoadMissile()
		{
			TMissile missile = new TMissile(version);
			LoadTObjectBegin(missile);
			// Values are positional because the writer emits them without names, so reordering
			// these reads would shift every later field.
			missile.speed = LoadIntVal("speed");
			missile.acceleration = LoadIntVal("acceleration");
			missile.soundLaunch = LoadIntVal("soundLaunch");
			missile.soundAmbient = LoadIntVal("soundAmbient");
			missile.collisionType = LoadIntVal("collisionType");
			missile.damage = LoadIntVal("damage");
			missile.blastRadius = LoadIntVal("blastRadius");
			missile.lifetime = LoadIntVal("lifetime");
			missile.effectTrial = LoadIntVal("effectTrial");
			missile.effectGlow = LoadIntVal("effectGlow");
			missile.soundExplosion = LoadIntVal("soundExplosion");
			missile.soundVolumeMin = LoadIntVal("soundVolumeMin");
			missile.soundVolumeMax = LoadIntVal("soundVolumeMax");
			missile.effectImpact = LoadIntVal("effectImpact");
			missile.effectExplosion = LoadIntVal("effectExplosion");
			missile.engineTrail = LoadIntVal("engineTrial");
			missile.flags = LoadIntVal("missileFlags");
			missile.fireRate = LoadIntVal("fireRate");
			missile.icon = LoadIdent("hudIcon");
			missile.sceneFile = LoadIdent("sceneFile");
			LoadTObjectEnd(missile);
			return missile;
		}
	}

}
