using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.TFileEditor
{
	/// <summary>
	/// Contains units used for various properties.
	/// </summary>
	static class TObjectUnits
	{
		/// <summary>
		/// Speed based unit.
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_SPEED = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			ObjectPropertyType.PROPERTY_TYPE_INTEGER,
			"m/s",
			"Meters per second");

		/// <summary>
		/// Time based unit.
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_TIME = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			ObjectPropertyType.PROPERTY_TYPE_INTEGER,
			"s",
			"Seconds");

		/// <summary>
		/// Rate of fire based unit.
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_RATE_OF_FIRE = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			ObjectPropertyType.PROPERTY_TYPE_INTEGER,
			"rds/min",
			"Rounds per minute");

		/// <summary>
		/// Angular rotation based unit.
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_ANGULAR_ROTATION = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_INTEGER,
			ObjectPropertyType.PROPERTY_TYPE_INTEGER,
			"RPM",
			"Revolutions per minute");

		/// <summary>
		/// Distance base unit
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_DISTANCE = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			"m",
			"Meters");

		/// <summary>
		/// Energy base unit (kW)
		/// </summary>
		public static readonly ObjectPropertyUnit UNIT_ENERGY = new ObjectPropertyUnit(
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			ObjectPropertyType.PROPERTY_TYPE_REAL,
			"kW",
			"kilo Watts");
	}
}
