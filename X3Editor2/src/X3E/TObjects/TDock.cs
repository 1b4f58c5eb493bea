/*
 * Reads and writes the dock object type, with 47 as the only version the loader lists.
 * OnLoadObject reads the named fields one by one between LoadTObjectBegin and LoadTObjectEnd.
 * OnWriteObject writes the same fields in the same order between WriteTObjectBegin and
 * WriteTObjectEnd and ends the record with a line break. A field added to one side must be added
 * at the same position on the other.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
	public class TDockLoader : TObjectLoader<TDock>
	{
		public TDockLoader()
		{
			supportedVersions = new int[]{47};
		}

		protected override TDock OnLoadObject(int objectIndex)
		{
			TDock o = new TDock(version);
			LoadTObjectBegin(o);
			o.flyBySound = LoadIntVal("flyBySound");
			o.dockingDistance = LoadFloatVal("dockingDistance");
			o.randezvousDistance = LoadFloatVal("randezvousDistance");
			o.soundVolume = LoadIntVal("soundVolume");
			o.modelScene = LoadIdent("modelScene");
			o.internalScene = LoadIdent("internalScene");
			o.race = LoadIntVal("race");
			o.effectExplosion = LoadIntVal("effectExplosion");
			o.bodyExplosionDeffinition = LoadIntVal("bodyExplosionDeffinition");
			o.shieldRechargeRate = LoadIntVal("shieldRechargeRate");
			// The value read under "hudIcon" is kept in icon and is written last, as a safe
			// string.
			o.icon = LoadIdent("hudIcon");
			LoadTObjectEnd(o);
			return o;
		}
	}

	public class TDockWriter : TObjectWriter<TDock>
	{
		protected override void OnWriteObject(TextWriter wr, TDock obj)
		{
			WriteTObjectBegin(obj);
			wr.Write(obj.flyBySound);
			wr.Write(obj.dockingDistance);
			wr.Write(obj.randezvousDistance);
			wr.Write(obj.soundVolume);
			WriteSafeString(obj.modelScene);
			WriteSafeString(obj.internalScene);
			wr.Write(obj.race);
			wr.Write(obj.effectExplosion);
			wr.Write(obj.bodyExplosionDeffinition);
			wr.Write(obj.shieldRechargeRate);
			WriteSafeString(obj.icon);
			WriteTObjectEnd(obj);
			wr.WriteLine();
		}
	}
}
