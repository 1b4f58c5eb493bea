/*
 * Holds per-game constants. The shared X3 instance sets the distance modifier to 500 and the
 * extension bonus to 10, while the base class leaves both at zero.
 */
namespace GALRALIX.X3E.TFileEditor
{
	internal class GameProperties
	{
		protected float m_distanceModifier;
		protected int m_extensionBonus = 0;

		public float distanceModifier {
			get { return m_distanceModifier; }
		}

		public int extensionBonus {
			get { return m_extensionBonus; }
		}

		public static readonly X3Properties X3 = new X3Properties();

		public GameProperties()
		{
		}
	}

	internal class X3Properties : GameProperties
	{
		public X3Properties()
		{
			m_distanceModifier = 500;
			m_extensionBonus = 10;
		}
	}

}
