/*
 * Writes TShip records in the fixed field order of the ship file: the shared leading fields, ship
 * stats, six turret slots, a turret list and a gun-group list, then the shared trailing fields.
 * Laser totals and first-laser numbers are derived from each turret's weapons instead of being
 * stored.
 */
using System;
using System.Collections.Generic;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public class TShipWriter : TObjectWriter<TShip>
    {
        protected override void OnWriteObject(TextWriter wr, TShip obj)
        {
            WriteShip(wr, obj);
        }

        private void WriteShip(TextWriter wr, TShip ship)
        {
            WriteTObjectBegin(ship);

            wr.Write(ship.speed);
            wr.Write(ship.acceleration);
            wr.Write(ship.engineSound);
            wr.Write(ship.averageReactionDelay);
            wr.Write(ship.engineEffect);
            wr.Write(ship.engineGlowEffect);
            wr.Write(ship.power);
            wr.Write(ship.soundVolumeMin);
            wr.Write(ship.soundVolumeMax);

            WriteSafeString(ship.modelScene);
            WriteSafeString(ship.cockpitScene);
            wr.Write(ship.laserMask);

            // Total lasers across all weapons of all turrets; turrets with 4 and 3 lasers give 7.
            int laserCount = 0;
            foreach (TShip.Turret turret in ship.turrets)
            {
                foreach (TShip.Weapon w in turret.weapons)
                {
                    laserCount += w.numLasers;
                }
            }
            wr.Write(laserCount);

            wr.Write(ship.laserEnergy);
            wr.Write(ship.laserRechargeRate);
            wr.Write(ship.shieldType);
            wr.Write(ship.maxNumOfShileds);
            wr.Write((int)ship.missileMask);
            wr.Write(ship.maxMissileCountNPC);
            wr.Write(ship.extensionsSpeed);
            wr.Write(ship.extensionsSteering);
            wr.Write(ship.cargoMin);
            wr.Write(ship.cargoMax);
            wr.Write(ship.wareListID);

            // Turrets
            int i;
            // Exactly six slot pairs follow, for turrets 1 to 6, and turret 0 is skipped. With
            // three turrets, turrets 1 and 2 are written and four zero pairs pad the rest; turrets
            // past index 6 are not written here.
            for (i = 1; i < Math.Min(ship.turrets.Count, 7); i++)
            {
                wr.Write(ship.turrets[i].cockpitIndex);
                wr.Write((int)ship.turrets[i].position);
            }
            for (; i < 7; i++)
            {
                wr.Write(0);
                wr.Write(0);
            }

            wr.Write(ship.numDockingSlots);
            wr.Write((int)ship.maxCargoSize);
            wr.Write(ship.race);
            wr.Write(ship.hullStrength);
            wr.Write(ship.explosionDefinition);
            wr.Write(ship.explosionBodyDefinition);
            wr.Write(ship.particleEmitter);
            wr.Write(ship.variantIndex);
            wr.Write(ship.rotationAcceleration);
            wr.Write(ship.shipClass);
        
            WriteTurrets(wr, ship.turrets);
            WriteGunGroups(wr, ship.turrets);
            WriteTObjectEnd(ship);
            wr.WriteLine();
        }

        private void WriteTurrets(TextWriter wr, List<TShip.Turret> turrets)
        {
            int numTurrets = turrets.Count;

            // A single turret with no model file is written as a count of 0 with no entries.
            if (turrets.Count == 1 && string.IsNullOrEmpty(turrets[0].modelFile))
            {
                numTurrets--;
            }

            wr.Write(numTurrets);
            if (numTurrets == 0)
            {
                return;
            }

            int i = 0;
            foreach (TShip.Turret t in turrets)
            {
                wr.Write(i + 1);
                // Special turrets are written with -1 in place of their index.
                wr.Write(t.special ? -1 : i);
                wr.Write(t.modelFile);
                wr.Write(t.sceneNodeIndex);
                i++;
            }
        }

        /// <summary>
        /// Per turret: the 1-based number of its first laser and its laser total.
        /// </summary>
        struct GGInfo
        {
            public int firstIndex;
            public int numLasers;
        }

        private List<GGInfo> GetGGInfo(List<TShip.Turret> turrets)
        {
            List<GGInfo> info = new List<GGInfo>();
            // Laser numbering runs across all turrets from 1, so turrets with 4 and 3 lasers get
            // first indices 1 and 5.
            int firstIndex = 1;
            foreach (TShip.Turret t in turrets)
            {
                GGInfo i = new GGInfo();
                i.firstIndex = firstIndex;
                foreach (TShip.Weapon w in t.weapons)
                {
                    i.numLasers += w.numLasers;
                }
                info.Add(i);
                firstIndex += i.numLasers;
            }
            return info;
        }

        private void WriteGunGroups(TextWriter wr, List<TShip.Turret> turrets)
        {
            List<GGInfo> info = GetGGInfo(turrets);
            // This count covers all turrets, even when WriteTurrets wrote 0 for a lone empty
            // turret.
            wr.Write(turrets.Count);

            int num = 1;
            for (int i = 0; i < turrets.Count; i++)
            {
                wr.Write(info[i].firstIndex);
                wr.Write(info[i].numLasers);
                wr.Write(i + 1);

                TShip.Turret t = turrets[i];
                wr.Write(t.weapons.Count);
                foreach (TShip.Weapon w in t.weapons)
                {
                    // num is the running laser number: weapons with 2 and 2 lasers in the first
                    // turret get 1 and 3, and the next turret's first weapon gets 5, matching its
                    // firstIndex.
                    wr.Write(num);
                    wr.Write(w.numLasers);
                    wr.Write(w.modelName1);
                    wr.Write(w.sceneNode1);
                    wr.Write(w.modelName2);
                    wr.Write(w.sceneNode2);
                    num += w.numLasers;
                }
            }
        }
    }
}
