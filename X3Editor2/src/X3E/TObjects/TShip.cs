/*
 * Holds a ship entry of the type files: many scalar fields plus a list of turrets, each with its
 * own list of weapons. Clone relies on TObject.Clone for the other fields, and its cast expects
 * that clone to be a TShip. It then replaces the turret list with copies of each turret, whose
 * weapon lists are copied in turn. As a result, edits to a cloned ship's turrets or weapons do not
 * reach the original.
 */
using System.Collections.Generic;

namespace GALRALIX.X3E.TObjects
{
    public class TShip : TObject
    {
        public enum TurretPosition
        {
            None = -1,
            Cockpit = 0,
            Front,
            Rear,
            Left,
            Right,
            Top,
            Bottom
        }

        public class Weapon
        {
            public int numLasers;
            public string modelName1;
            public int sceneNode1;
            public string modelName2;
            public int sceneNode2;

            /// <summary>
            /// A shallow copy is enough, because a weapon holds only numbers and strings.
            /// </summary>
            internal Weapon Copy() { return (Weapon)MemberwiseClone(); }
        }

        public class Turret
        {
            public int cockpitIndex;
            public TurretPosition position;
            public string modelFile;
            public int sceneNodeIndex;
            public bool special;
            public List<Weapon> weapons = new List<Weapon>();

            public Turret() { }

            public Turret(int cockpitIndex, TurretPosition position)
            {
                this.cockpitIndex = cockpitIndex;
                this.position = position;
            }

            internal Turret Copy()
            {
                // MemberwiseClone leaves the weapon list shared, so a new list of weapon copies
                // replaces it.
                Turret t = (Turret)MemberwiseClone();
                t.weapons = new List<Weapon>();
                foreach (Weapon w in weapons)
                {
                    t.weapons.Add(w.Copy());
                }
                return t;
            }
        }

        public int speed;
        public int acceleration;
        public int engineSound;
        public int averageReactionDelay;
        public int engineEffect;
        public int engineGlowEffect;
        public int power;
        public int soundVolumeMin;
        public int soundVolumeMax;
        public string modelScene;
        public string cockpitScene;
        /// <summary>
        /// laserMask and missileMask are bit sets. WeaponBitMask lists the subtype belonging to
        /// each bit.
        /// </summary>
        public uint laserMask;
        public int laserEnergy;
        public float laserRechargeRate;
        public int shieldType;
        public int maxNumOfShileds;
        public uint missileMask;
        public int maxMissileCountNPC;
        public int extensionsSpeed;
        public int extensionsSteering;
        public int cargoMin;
        public int cargoMax;
        public int wareListID;
        public List<Turret> turrets = new List<Turret>();
        public int numDockingSlots;
        public WareSize maxCargoSize;
        public int race;
        public int hullStrength;
        public int explosionDefinition;
        public int explosionBodyDefinition;
        public int particleEmitter;
        public int variantIndex;
        public int rotationAcceleration;
        public string shipClass;

        public string shipName { get { return safeName; } }

        public TShip(int version) : base(version) { }

        public override TObject Clone()
        {
            // Rebuilding the list from turret copies stops changes to the clone's turrets from
            // reaching this ship.
            TShip ship = (TShip)base.Clone();
            ship.turrets = new List<Turret>();
            foreach (Turret t in turrets)
            {
                ship.turrets.Add(t.Copy());
            }
            return ship;
        }
    }
}
