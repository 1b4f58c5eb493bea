using System.Drawing;
using GALRALIX.X2Core.StringResources;

namespace GALRALIX.X3E.JobEditor
{
    /// <summary>
    ///     Represents a job for the jobs-extensions feature.
    /// </summary>
    internal class Job : System.ICloneable
    {
        /// <summary>
        /// Set only by the constructor and read through version.
        /// </summary>
        private int m_version;

        /// <summary>
        ///     A unique-id.
        /// </summary>
        public int id;

        /// <summary>
        ///     Name of job.
        /// </summary>
        public String name = String.Empty;

        /// <summary>
        ///     Used if the name of the job is not valid.
        /// </summary>
        public string identifier;

        /// <summary>
        ///     Maximum number of jobs of this kind in the entire universe. (wave.max)
        /// </summary>
        public int maxJobs;

        /// <summary>
        ///     Maximum number of jobs of this kind in one sector. (wave.sectormax)
        /// </summary>
        public int maxJobsInSector;

        /// <summary>
        ///     Script to determine if new ships should be spawned to the given
        ///     sector. (jobshipscriptparams.script).
        /// </summary>
        public string scriptFunction;

        /// <summary>
        ///     Parameter for the shipscript. (jobshipscriptparams.config)
        /// </summary>
        public string scriptConfig;

        /// <summary>
        ///     Flags which affect the ship names.
        /// </summary>
        public NameFlags nameFlags;

        /// <summary>
        ///     String page id of the job. (jobident.page)
        /// </summary>
        public int wingID;

        /// <summary>
        ///     Used to select a ware according to
        ///     shipprototype.difrare + wara.value.
        ///     (jobwarelist.ware[ ])
        /// </summary>
        public int wareListIndex;

        /// <summary>
        ///     Ships maximum jump range. (wave.sjumprange)
        /// </summary>
        public int maxJumpRange;

        /// <summary>
        ///     Ships idle rate. (wave.idlerate)
        /// </summary>
        public int idleRate;

        /// <summary>
        ///     Time between respawns. (wave.respawntime)
        /// </summary>
        public int respawnTime;

        /// <summary>
        ///     Ship variant name. Example OBJ_M4X.
        /// </summary>
        public string shipSubtype;

        /// <summary>
        ///     Ship class. (shipprototype.ooclass)
        /// </summary>
        public ShipClass shipClass;

        ///<summary>
        /// (shipprototype.isspecial) 
        /// </summary>
        public bool specialTLFlag;

        /// <summary>
        /// Manufacturer of the ship.
        /// </summary>
        public Race manufacturer;

        public ShipVariant shipVariant;

        /// <summary>
        /// Color Hue. (jobtraits.hue)
        /// </summary>
        public int colorHue;

        /// <summary>
        /// Color saturation.
        /// </summary>
        public int colorSaturation;

        /// <summary>
        /// Chance that the ship has a random race. (jobtraits.randominrace)
        /// </summary>
        public int chanceRandomRace;

        public SectorFlags sectorFlags;

        public bool limitToXUniverseRaces;

        public bool sectorFlagsInverted;

        /// <summary>
        /// Horizontal and vertical location of start sector.
        /// </summary>
        public Point sectorCoords;

        /// <summary>
        /// Spawn location of ship.
        /// </summary>
        public CreateFlags shipCreateFlags;

        /// <summary>
        /// Chance the ship is docked to a module/station.
        /// </summary>
        public int chanceShipDocked;

        public int expansionsOther;

        public int extensionsFreight;

        public int extensionsSpeed;

        public int extensionsSteering;

        public int rotationAccelLimit;

        public Race ownerRace;

        public int shieldValue;

        public int laserValue;

        public AllowedWeapons allowedWeapons;

        public ForbiddenWeapons forbiddenWeapons;

        public bool selectWeapons;

        public int tradeSkillLevel;

        public int aggresionLevel;

        public int moraleLevel;

        public int flightSkillLevel;

        public int npcID;

        public bool isInvincible;

        public bool isHiddenPirate;

        public bool destroyOOS;

        public bool rebuildInNewSector;

        public bool flyAtAverageSpped;

        public ShipClassification shipClassification;

        public int apUnkVal1;

        public int apUnkVal2;

        public int apUnkVal3;

        public int apUnkVal4;

        public String overridenShipName = String.Empty;

        public int uniqueShipName;



        public Job(int version)
        {
            m_version = version;
        }

        /// <summary>
        /// Falls back to identifier when name is not valid.
        /// </summary>
        public string safeName
        {
            get
            {
                if(name.isValid)
                    return name.text;
                else
                    return identifier;
            }
        }

        public int version
        {
            get
            {
                return m_version;
            }
        }


        public Job Clone()
        {
            // A shallow copy. Value fields and strings are copied independently, but name holds
            // the same String object in both jobs.
            return (Job) this.MemberwiseClone();
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Bit flags, so values may be combined. The same applies to each [Flags] enum below.
        /// </summary>
        [System.Flags]
        public enum NameFlags
        {
            race = 0x0001,
            corporation = 0x0002,
            shipType = 0x0004,
            shipVariant = 0x0008
        }

        [System.Flags]
        public enum ShipClass
        {
            M1 = 0x0001,
            M2 = 0x0002,
            M3 = 0x0004,
            M4 = 0x0008,
            M5 = 0x0010,
            M6 = 0x0020,
            M7 = 0x0040,
            M8 = 0x0080,
            TP = 0x0100,
            TS = 0x0200,
            TL = 0x0400
        }

        /// <summary>
        /// Note that these values are used internally by the job editor and do not
        /// represent in game values!
        /// </summary>
        [System.Flags]
        public enum Race
        {
            argon = 0x0001,
            boron = 0x0002,
            split = 0x0004,
            paranid = 0x0008,
            teladi = 0x0010,
            xenon = 0x0020,
            pirate = 0x0040,
            khaak = 0x0080,
            goner = 0x0100,
            atf = 0x0200,
            terran = 0x0400,
            yaki = 0x0800
        }

        [System.Flags]
        public enum ShipVariant
        {
            basic = 0x0001,
            vanguard = 0x0002,
            sentinel = 0x0004,
            raider = 0x0008,
            hauler = 0x0010,
            miner = 0x0020,
            superFreighter = 0x0040,
            tanker = 0x0080,
            tug = 0x0100,
            luxuryCruiser = 0x0200,
            slaveTransport = 0x0400,
            milTransport = 0x0800,
            XL = 0x1000,
            extended = 0x2000,
            tanker2 = 0x4000,
            superFreighter2 = 0x8000,
            /// <summary>
            /// Bit 16, which does not fit in 16 bits. Storage for this field needs at least 32
            /// bits.
            /// </summary>
            M3plus = 0x00010000
        }

        [System.Flags]
        public enum SectorFlags
        {
            isOwnersSector = 0x01,
            isCoreSector = 0x02,
            hasShipYard = 0x04,
            notEnemySector = 0x08,
            isBorderSector = 0x10,
            hasOwnersStations = 0x20
        }

        [System.Flags]
        public enum CreateFlags
        {
            inShipyard          = 0x01,
            inGate              = 0x02,
            insideSector        = 0x04,
            outsideSector       = 0x08,
            createNull = 0x10
        }

        /// <summary>
        /// AllowedWeapons and ForbiddenWeapons reuse the same bit values for different weapons, so
        /// masks from the two enums must not be mixed.
        /// </summary>
        [System.Flags]
        public enum AllowedWeapons
        {
            massDriver          = 0x0001,
            psg                 = 0x0002,
            ionDisruptor        = 0x0004,
            unk1                = 0x0008,
            unk2                = 0x0010,
            flak = 0x0020,
            ih = 0x0040,
            miningLaser         = 0x0080,
            tractorBeam         = 0x0100,
            repairLaser         = 0x0200,
            fighterDrone = 0x0400,
        }

        [System.Flags]
        public enum ForbiddenWeapons
        {
            impulseRayEmmiter               = 0x01,
            particleAcceleratorCannon       = 0x02,
            plasmaThrower                   = 0x04,
            photonPulseCannon               = 0x08,
            kyonEmmiter                     = 0x10
        }

        /// <summary>
        /// Not a flags enum. Exactly one classification applies, and 0 means none.
        /// </summary>
        public enum ShipClassification
        {
            none                = 0,
            military            = 1,
            civilian            = 2,
            trader              = 3,
            fighter             = 4
        }
    }
}
