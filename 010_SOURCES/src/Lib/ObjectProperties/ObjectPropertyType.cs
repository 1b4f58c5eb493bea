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

        Text = text, String = text, MultiLine = text,
        Number = number, Int = number, Integer = number, integer = number, PROPERTY_TYPE_INTEGER = number,
        Float = floatNumer, Real = floatNumer, real = floatNumer, Single = floatNumer, Distance = floatNumer, PROPERTY_TYPE_REAL = floatNumer,
        List = list, StringList = list, ComboList = list, Name = list,
        ReadOnly = readOnly, ReadOnlyString = readOnly, View = readOnly
    }
}
