/*
 * Writes one missile entry as the mirror of TMissileLoader, with the same fields in the same order
 * between WriteTObjectBegin and WriteTObjectEnd. The icon and scene file go through
 * WriteSafeString.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
	public class TMissileWriter : TObjectWriter<TMissile>
	{
		protected override void OnWriteObject(TextWriter wr, TMissile m)
		{
			WriteTObjectBegin(m);
			wr.Write(m.speed);
			wr.Write(m.acceleration);
			wr.Write(m.soundLaunch);
			wr.Write(m.soundAmbient);
			wr.Write(m.collisionType);
			wr.Write(m.damage);
			wr.Write(m.blastRadius);
			wr.Write(m.lifetime);
			wr.Write(m.effectTrial);
			wr.Write(m.effectGlow);
			wr.Write(m.soundExplosion);
			wr.Write(m.soundVolumeMin);
			wr.Write(m.soundVolumeMax);
			wr.Write(m.effectImpact);
			wr.Write(m.effectExplosion);
			wr.Write(m.engineTrail);
			wr.Write(m.flags);
			wr.Write(m.fireRate);
			WriteSafeString(m.icon);
			WriteSafeString(m.sceneFile);
			WriteTObjectEnd(m);
			// Each entry ends its own line after the end marker.
			wr.WriteLine();
		}
	}
}
