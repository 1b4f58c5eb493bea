namespace GALRALIX.X3E.TObjects
{
    public enum TObjectType
    {
        laser,
        missile,
        ship,
        cockpit,
        ware,
        shield,
        background,
        bullet,
        factory,
        dock,
        special,
        gate,
        wreck
    }
}
