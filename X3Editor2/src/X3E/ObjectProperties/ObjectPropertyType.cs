namespace GALRALIX.X3E.ObjectProperties
{
    public enum ObjectPropertyType
    {
        text,
        number,
        floatNumer,
        list,
        readOnly,
        PrivateString,

        /// <summary>
        /// Aliases share the values of the base members, so Int == Number. For such values
        /// Enum.ToString may return any of the equal names.
        /// </summary>
        Text = text, String = text, MultiLine = text,
        Number = number, Int = number, Integer = number, integer = number,
        Float = floatNumer, Real = floatNumer, real = floatNumer, Single = floatNumer, Distance = floatNumer, PROPERTY_TYPE_REAL = floatNumer,
        // the units (TObjectUnits) show computed values with a decimal ("{0:0.0}"), which only a float can hold
        PROPERTY_TYPE_INTEGER = floatNumer,
        List = list, StringList = list, ComboList = list, Name = list,
        ReadOnly = readOnly, ReadOnlyString = readOnly, View = readOnly
    }
}
