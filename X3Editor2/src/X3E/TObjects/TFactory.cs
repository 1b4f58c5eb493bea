/*
 * Reads and writes the factory object type of version 47. It has the dock type's fields plus
 * factorySize, which sits between shieldRechargeRate and the HUD icon. Loader and writer walk the
 * fields in the same order between the base class's begin and end calls, so both must change
 * together.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
	public class TFactoryLoader : TObjectLoader<TFactory>
	{
		public TFactoryLoader()
		{
			supportedVersions = new int[]{47};
		}

		protected override TFactory OnLoadObject(int objectIndex)
		{
			TFactory o = new TFactory(version);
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
			// factorySize is read as a float and truncated toward zero, so 2.9 becomes 2, and the
			// writer emits that integer.
			o.factorySize = (int)LoadFloatVal("factorySize");
			o.icon = LoadIdent("hudIcon");
			LoadTObjectEnd(o);
			return o;
		}
	}

	public class TFactoryWriter : TObjectWriter<TFactory>
	{
		protected override void OnWriteObject(TextWriter wr, TFactory obj)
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
			wr.Write(obj.factorySize);
			WriteSafeString(obj.icon);
			WriteTObjectEnd(obj);
			wr.WriteLine();
		}
	}
}
