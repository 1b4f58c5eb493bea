/*
 * Flag set of bullet behaviours; each named flag is its own power of two, so any mix combines with
 * bitwise OR.
 */
using System;

namespace GALRALIX.X3E.TObjects
{
    [FlagsAttribute]
    public enum BulletFlags
    {
        none = 0,
        pac = 1,
        beam = 2,
        zigZag = 4,
        aral = 8,
        disableShields = 16,
        ignoreShields = 32,
        useAmmo = 64,
        repair = 128,
        flak = 256,
        reduceSpeed = 512,
        drainWeapons = 1024,
        damageOverTime = 2048,
        fragmentation = 4096,
        chargedWeapon = 8192,

        /// <summary>
        /// These capitalised names are aliases for existing bits, so they add no new behaviour.
        /// </summary>
        UseAmmo = useAmmo, Reduce = reduceSpeed, DrainWeapons = drainWeapons,
        DamageOverTime = damageOverTime, Fragmentation = fragmentation, Chargable = chargedWeapon
    }
}
