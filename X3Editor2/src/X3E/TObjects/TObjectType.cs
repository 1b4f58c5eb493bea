/*
 * Lists the kinds of TObject items.
 */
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
        wreck,

        /// <summary>
        /// Aliases share the lower-case members' values; Energy maps to laser and OT_WARE to ware.
        /// </summary>
        Laser = laser, Energy = laser, Missile = missile, Ship = ship, Cockpit = cockpit,
        Ware = ware, OT_WARE = ware, Shield = shield, Bullet = bullet
    }
}
