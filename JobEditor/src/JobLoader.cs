/*
 * Reads a job definition text file into a JobList. Load opens the file and reads the version as
 * its first value. It rejects any version not in SUPPORTED_VERSIONS, then reads one Job after
 * another until the inherited eof reports the end of input. LoadJob consumes one job's fields
 * strictly in file order through the inherited LoadIntVal and LoadIdent helpers, which read from
 * the tokenizer that Load puts in the inherited stream field. The job's version decides which
 * optional fields are present. The field order and version checks mirror JobWriter.WriteJob, so a
 * change to one must be made in the other.
 */
using System;
using System.IO;
using System.Text;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.StringResources;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X2Core;
using GALRALIX.X3E.JobEditor.Properties;

namespace GALRALIX.X3E.JobEditor
{
	internal class JobLoader : TextLoader
	{
        /// <summary>
        /// Versions that Load accepts; a file whose version is not listed raises
        /// DocumentVersionNotSupportedException before any job is read. Adding a number here only
        /// helps if the version checks in LoadJob also describe that layout.
        /// </summary>
        internal static readonly int[] SUPPORTED_VERSIONS = { 8, 9, 10, 14, 16 };

		/// <summary>
		/// Editor whose string resources turn the stored text ids into the objects kept in job.name
		/// and job.overridenShipName.
		/// </summary>
		private IX3Editor m_editor;

		public JobLoader(IX3Editor editor)
		{
			m_editor = editor;
        }


        // Loading

        public JobList Load(string fileName)
        {
            JobList jobs = null;
            // The X2FD file is disposed when this block ends, after the tokenizer has been closed
            // on the normal path.
            using (GALRALIX.X2Core.X2FD.File file = GALRALIX.X2Core.X2FD.File.Open(fileName))
            {
                // Each call assigns a fresh tokenizer to the shared stream field that the Load
                // helpers read from. Text is decoded as Windows code page 1250, the same encoding
                // JobWriter writes.
                stream = new Tokenizer();
                stream.Open(file, Encoding.GetEncoding(1250));

                // The first value in the file is the version; the list keeps it, and every job
                // below is built with it.
                jobs = new JobList(LoadIntVal("Version"));

                // Linear search of the accepted versions; for example 14 matches, while 12 matches
                // nothing and throws, so no jobs are read.
                bool isSupported = false;
                foreach (int v in SUPPORTED_VERSIONS)
                {
                    if (v == jobs.version)
                    {
                        isSupported = true;
                        break;
                    }
                }

                if (!isSupported)
                    throw DocumentVersionNotSupportedException.Create(jobs.version, SUPPORTED_VERSIONS);

                // Each pass consumes exactly one job record, and jobs are appended in file order,
                // which JobWriter keeps when it writes them back.
                while (!eof)
                {
                    Job job = new Job(jobs.version);
                    LoadJob(job);
                    jobs.Add(job);
                }

                stream.Close();
            }
            return jobs;
        }
        

        /// <summary>
        /// Fills job from the next record. Every Load call takes the next value, so the sequence of
        /// calls here is the record layout. The string arguments only label each value, so repeated
        /// labels such as ShipClass read successive flags. Flag sets are stored as one value per
        /// flag: any non-zero value sets the flag, and zero leaves it clear.
        /// </summary>
        private void LoadJob(Job job)
        {
            job.id = LoadIntVal("id");
            job.identifier = LoadIdent("name");
            job.maxJobs = LoadIntVal("maxJobs");
            job.maxJobsInSector = LoadIntVal("maxJobsInSector");
            job.scriptFunction = LoadIdent("scriptFunction");
            job.scriptConfig = LoadIdent("scriptConfig");
            // The stored numbers are text ids, resolved on page 1000 here and on page 17 for the
            // overridden ship name; the writer stores back only their id.
            job.name = m_editor.stringResources.GetString(1000, LoadIntVal("description"));
            job.uniqueShipName = LoadIntVal("uniqueShipName");
            job.overridenShipName = m_editor.stringResources.GetString(17, LoadIntVal("overridenShipName"));

            // Four name flags in the order race, corporation, ship type, ship variant, the same
            // order the writer uses.
            if (LoadIntVal("NameFlags") != 0) job.nameFlags |= Job.NameFlags.race;
            if (LoadIntVal("NameFlags") != 0) job.nameFlags |= Job.NameFlags.corporation;
            if (LoadIntVal("v") != 0) job.nameFlags |= Job.NameFlags.shipType;
            if (LoadIntVal("NameFlags") != 0) job.nameFlags |= Job.NameFlags.shipVariant;

            job.wingID = LoadIntVal("jobWingsGroupID");
            job.wareListIndex = LoadIntVal("wareListID");
            job.maxJumpRange = LoadIntVal("maxJumpRange");
            job.idleRate = LoadIntVal("idleRate");
            job.respawnTime = LoadIntVal("respawnTime");

            // A subtype of -1 in the file means none and is kept as an empty string; JobWriter
            // turns an empty or null subtype back into -1.
            job.shipSubtype = LoadIdent("shipSubtype");
            if (job.shipSubtype == "-1")
                job.shipSubtype = "";

            // Class flags are read in the order M1 to M6, then M7 and M8 only from version 14,
            // then TP, TS and TL. A version 10 record therefore holds nine class values, and a
            // version 14 or 16 record holds eleven.
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M1;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M2;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M3;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M4;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M5;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M6;
            if (job.version >= 14)
            {
                if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M7;
                if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.M8;
            }
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.TP;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.TS;
            if (LoadIntVal("ShipClass") != 0) job.shipClass |= Job.ShipClass.TL;
            // specialTLFlag exists only from version 14; zero means false and any other value
            // means true.
            if (job.version >= 14)
                job.specialTLFlag = LoadIntVal("specialTLFlag") == 0 ? false : true;

            // Manufacturer races put pirate right after xenon, unlike the owner race list below.
            // Atf and terran are read only from version 14, and yaki only above version 8. Version
            // 8 thus has nine values, versions 9 and 10 have ten, and versions 14 and 16 have
            // twelve.
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.argon;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.boron;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.split;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.paranid;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.teladi;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.xenon;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.pirate;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.khaak;
            if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.goner;
            if (job.version >= 14)
            {
                if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.atf;
                if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.terran;
            }
            if (job.version > 8)
            {
                if (LoadIntVal("Manufacturer") != 0) job.manufacturer |= Job.Race.yaki;
            }

            // Sixteen variant flags appear in every version, plus M3plus from version 9, so
            // version 8 reads 16 values and later versions read 17.
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.basic;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.vanguard;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.sentinel;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.raider;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.hauler;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.miner;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.superFreighter;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.tanker;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.tug;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.luxuryCruiser;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.slaveTransport;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.milTransport;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.XL;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.extended;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.tanker2;
            if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.superFreighter2;
            if (job.version >= 9)
            {
                if (LoadIntVal("ShipVariant") != 0) job.shipVariant |= Job.ShipVariant.M3plus;
            }

            job.colorHue = LoadIntVal("colorHue");
            job.colorSaturation = LoadIntVal("colorSaturation");
            job.chanceRandomRace = LoadIntVal("chanceRandomRace");

            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.isOwnersSector;
            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.isCoreSector;
            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.hasShipYard;
            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.hasOwnersStations;
            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.notEnemySector;
            if (LoadIntVal("sectorFlags") != 0) job.sectorFlags |= Job.SectorFlags.isBorderSector;
            // These optional values sit between the sector flags and sectorFlagsInverted; version
            // 14 adds one, and version 16 adds one more.
            if (job.version >= 14)
                job.limitToXUniverseRaces = LoadIntVal("limitToXUniverseRaces") == 0 ? false : true;

            if (job.version >= 16)
                job.apUnkVal1 = LoadIntVal("apUnkVal1");

            job.sectorFlagsInverted = LoadIntVal("sectorFlagsInverted") == 0 ? false : true;

            // X is read first and then Y. C# evaluates constructor arguments left to right, so
            // swapping the two calls would swap the coordinates.
            job.sectorCoords = new Point(LoadIntVal("sectorCoords"), LoadIntVal("sectorCoords"));

            if (LoadIntVal("shipCreateFlags") != 0) job.shipCreateFlags |= Job.CreateFlags.inShipyard;
            if (LoadIntVal("shipCreateFlags") != 0) job.shipCreateFlags |= Job.CreateFlags.inGate;
            if (LoadIntVal("shipCreateFlags") != 0) job.shipCreateFlags |= Job.CreateFlags.insideSector;
            if (LoadIntVal("shipCreateFlags") != 0) job.shipCreateFlags |= Job.CreateFlags.outsideSector;
            if (LoadIntVal("shipCreateFlags") != 0) job.shipCreateFlags |= Job.CreateFlags.createNull;

            job.chanceShipDocked = LoadIntVal("chanceShipDocked");
            job.expansionsOther = LoadIntVal("otherExpansions");
            job.extensionsFreight = LoadIntVal("expansionsFreight");
            job.extensionsSpeed = LoadIntVal("expansionsSpeed");
            job.extensionsSteering = LoadIntVal("expansionsSteering");

            job.rotationAccelLimit = LoadIntVal("rotationAccelLimit");

            // Owner races put pirate last, after the optional atf, terran and yaki values, unlike
            // the manufacturer list above; JobWriter uses the same order.
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.argon;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.boron;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.split;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.paranid;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.teladi;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.xenon;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.khaak;
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.goner;
            if (job.version >= 14)
            {
                if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.atf;
                if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.terran;
            }
            if (job.version > 8)
            {
                if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.yaki;
            }
            if (LoadIntVal("ownerRace") != 0) job.ownerRace |= Job.Race.pirate;

            job.shieldValue = LoadIntVal("shieldValue");
            job.laserValue = LoadIntVal("laserValue");

            // fighterDrone belongs to allowedWeapons but sits in the record before the five
            // forbidden weapon flags.
            if (LoadIntVal("fighterDrone") != 0) job.allowedWeapons |= Job.AllowedWeapons.fighterDrone;

            if (LoadIntVal("impulseRayEmmiter") != 0) job.forbiddenWeapons |= Job.ForbiddenWeapons.impulseRayEmmiter;
            if (LoadIntVal("particleAcceleratorCannon") != 0) job.forbiddenWeapons |= Job.ForbiddenWeapons.particleAcceleratorCannon;
            if (LoadIntVal("plasmaThrower") != 0) job.forbiddenWeapons |= Job.ForbiddenWeapons.plasmaThrower;
            if (LoadIntVal("photonPulseCannon") != 0) job.forbiddenWeapons |= Job.ForbiddenWeapons.photonPulseCannon;
            if (LoadIntVal("kyonEmmiter") != 0) job.forbiddenWeapons |= Job.ForbiddenWeapons.kyonEmmiter;

            // From version 16 an extra value sits between the forbidden weapons and the remaining
            // allowed weapons.
            if (job.version >= 16)
                job.apUnkVal2 = LoadIntVal("ap unk 2");

            if (LoadIntVal("massDriver") != 0) job.allowedWeapons |= Job.AllowedWeapons.massDriver;
            if (LoadIntVal("psg") != 0) job.allowedWeapons |= Job.AllowedWeapons.psg;
            if (LoadIntVal("ionDisruptor") != 0) job.allowedWeapons |= Job.AllowedWeapons.ionDisruptor;
            if (job.version >= 14)
            {
                if (LoadIntVal("allowedWeapons unk1") != 0) job.allowedWeapons |= Job.AllowedWeapons.unk1;
                if (LoadIntVal("allowedWeapons unk2") != 0) job.allowedWeapons |= Job.AllowedWeapons.unk2;
            }
            if (LoadIntVal("flak") != 0) job.allowedWeapons |= Job.AllowedWeapons.flak;
            if (LoadIntVal("ih") != 0) job.allowedWeapons |= Job.AllowedWeapons.ih;

            if (LoadIntVal("miningLaser") != 0) job.allowedWeapons |= Job.AllowedWeapons.miningLaser;
            if (LoadIntVal("tractorBeam") != 0) job.allowedWeapons |= Job.AllowedWeapons.tractorBeam;
            if (LoadIntVal("repairLaser") != 0) job.allowedWeapons |= Job.AllowedWeapons.repairLaser;
            // selectWeapons is a boolean: zero means false and any other value means true.
            job.selectWeapons = LoadIntVal("selectWeapons") == 0 ? false : true;

            job.tradeSkillLevel = LoadIntVal("tradeSkillLevel");
            job.aggresionLevel = LoadIntVal("aggresionLevel");
            job.moraleLevel = LoadIntVal("moraleLevel");
            job.flightSkillLevel = LoadIntVal("flightSkillLevel");

            job.npcID = LoadIntVal("npcID");
            job.isInvincible = LoadIntVal("isInvincible") == 0 ? false : true;
            // Version 16 inserts one value after isInvincible and another after flyAtAverageSpped.
            if (job.version >= 16)
                job.apUnkVal3 = LoadIntVal("apUnkVal3");
            job.isHiddenPirate = LoadIntVal("isHiddenPirate") == 0 ? false : true;
            job.destroyOOS = LoadIntVal("destroyOOS") == 0 ? false : true;
            job.rebuildInNewSector = LoadIntVal("rebuildInNewSector") == 0 ? false : true;
            job.flyAtAverageSpped = LoadIntVal("flyAtAverageSpped") == 0 ? false : true;
            if (job.version >= 16)
                job.apUnkVal4 = LoadIntVal("apUnkVal4");

            // Classification is a single value, not a set of flags. Each non-zero entry overwrites
            // the earlier one, so with military and trader both non-zero the job ends up as
            // trader. If all entries are zero, the value the Job already held stays.
            if (LoadIntVal("military") != 0) job.shipClassification = Job.ShipClassification.military;
            if (LoadIntVal("trader") != 0) job.shipClassification = Job.ShipClassification.trader;
            if (LoadIntVal("civilian") != 0) job.shipClassification = Job.ShipClassification.civilian;

            // The second argument of the fighter read is true only for version 9. This pairs with
            // writer.Write(..., job.version == 9) in JobWriter.
            bool v9skipfirst = job.version == 9;
            if (LoadIntVal("fighter", v9skipfirst) != 0)
                job.shipClassification = Job.ShipClassification.fighter;

            // Other versions carry one more value after fighter. It is read with the flag set and
            // then discarded; JobWriter writes 0 there.
            if (job.version != 9)
                LoadIntVal("dummy val", true);
        }
	}
}
