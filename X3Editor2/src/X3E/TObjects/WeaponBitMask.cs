/*
 * A mask's bit i stands for entry i of the matching list. Example: a laserMask of 5 sets bits 0
 * and 2, naming SG_LASER_IRE and SG_LASER_MASS.
 */
using System.Collections.Generic;

namespace GALRALIX.X3E.TObjects
{
    /// <summary>
    /// Weapon subtypes in the order of their bits in the X3TC ships' laser and missile masks.
    /// </summary>
    public static class WeaponBitMask
    {
        /// <summary>
        /// Thirty-two names, one for each bit of the uint laserMask in TShip. Inserting or removing
        /// a name shifts the meaning of every later bit.
        /// </summary>
        public static readonly List<string> LASER_SUBTYPE_ORDER = new List<string> {
            "SG_LASER_IRE", "SG_LASER_PAC", "SG_LASER_MASS", "SG_LASER_ARGON_LIGHT", "SG_LASER_TELADI_LIGHT",
            "SG_LASER_SPLIT_LIGHT", "SG_LASER_PARANID_LIGHT", "SG_LASER_TERRAN_LIGHT", "SG_LASER_HEPT",
            "SG_LASER_ARGON_MEDIUM", "SG_LASER_TELADI_MEDIUM", "SG_LASER_SPLIT_MEDIUM", "SG_LASER_PARANID_MEDIUM",
            "SG_LASER_TERRAN_MEDIUM", "SG_LASER_PPC", "SG_LASER_ARGON_HEAVY", "SG_LASER_TELADI_HEAVY",
            "SG_LASER_SPLIT_HEAVY", "SG_LASER_PARANID_HEAVY", "SG_LASER_TERRAN_HEAVY", "SG_LASER_ARGON_AF",
            "SG_LASER_TELADI_AF", "SG_LASER_SPLIT_AF", "SG_LASER_PARANID_AF", "SG_LASER_TERRAN_AF",
            "SG_LASER_BORON_LIGHT", "SG_LASER_BORON_MEDIUM", "SG_LASER_BORON_HEAVY", "SG_LASER_BORON_AF",
            "SG_LASER_KHAAK", "SG_LASER_KYON", "SG_LASER_UNKNOWN1"
        };

        /// <summary>
        /// Fifteen names, covering bits 0 to 14 of missileMask. Higher bits get no name from this
        /// list.
        /// </summary>
        public static readonly List<string> MISSILE_SUBTYPE_ORDER = new List<string> {
            "SG_MISSILE_LIGHT", "SG_MISSILE_MEDIUM", "SG_MISSILE_HEAVY", "SG_MISSILE_TR_LIGHT", "SG_MISSILE_TR_MEDIUM",
            "SG_MISSILE_TR_HEAVY", "SG_MISSILE_KHAAK", "SG_MISSILE_BOMBER", "SG_MISSILE_TORP_CAPITAL",
            "SG_MISSILE_AF_CAPITAL", "SG_MISSILE_TR_BOMBER", "SG_MISSILE_TR_TORP_CAPITAL", "SG_MISSILE_TR_AF_CAPITAL",
            "SG_MISSILE_BOARDINGPOD", "SG_MISSILE_DMBF"
        };
    }
}
