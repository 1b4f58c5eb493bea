namespace GALRALIX.X3E.ObjectProperties
{
    public enum ObjectPropertyType
    {
        text,
        number,
        floatNumer,
        list,
        readOnly
    }
}
