/*
 * Writes a JobList back as text in the layout JobLoader reads. Write wraps the caller's stream in
 * a code page 1250 StreamWriter held by the X2Core TextWriter and puts the version on the first
 * line. WriteJob then emits each job as one line, ending it with WriteLine. WriteJob turns each
 * flag set into one 1 or 0 per flag and skips the fields the job's version lacks, in exactly
 * LoadJob's order. Write never closes the TextWriter; Dispose does.
 */
using System;
using System.IO;
using System.Text;
using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core.StringResources;

namespace GALRALIX.X3E.JobEditor
{
	internal class JobWriter : IDisposable
	{
		/// <summary>
		/// Created together with the JobWriter; Write gives it a new StreamWriter on each call.
		/// </summary>
		private GALRALIX.X2Core.Text.TextWriter writer = new GALRALIX.X2Core.Text.TextWriter();

		public JobWriter()
		{}

		/// <summary>
		/// The header uses the list's version, but WriteJob decides the fields from each job's own
		/// version. JobLoader builds every job with the list's version, so the two agree for loaded
		/// lists.
		/// </summary>
		public void Write(Stream stream, JobList jobs)
		{
			writer.stream = new StreamWriter(stream, Encoding.GetEncoding(1250));

			writer.Write(jobs.version);
			writer.WriteLine();

			foreach (Job job in jobs)
				WriteJob(job);

			// Cuts the stream at its current position, so that when a longer existing file is
			// overwritten, none of the old text remains after the new content.
			stream.SetLength(stream.Position);
		}

		/// <summary>
		/// Closes the TextWriter that Write set up.
		/// </summary>
		public void Dispose()
		{
			writer.Close();
		}

		/// <summary>
		/// Emits one job record in the order LoadJob reads it. Adding, removing or moving a value
		/// here without the same change in LoadJob shifts every later field when the file is
		/// loaded.
		/// </summary>
		private void WriteJob(Job job)
		{
			this.Write(job.id);
			this.Write(job.identifier);
			this.Write(job.maxJobs);
			this.Write(job.maxJobsInSector);
			this.Write(job.scriptFunction);
			this.Write(job.scriptConfig);
			// Only the text ids of the name and the overridden ship name are stored; if either
			// object is null, the .id access throws a NullReferenceException.
			this.Write(job.name.id);
			this.Write(job.uniqueShipName);
            this.Write(job.overridenShipName.id);

            // Each flag becomes 1 when its bit is set and 0 otherwise; for example, nameFlags
            // holding race and shipVariant writes 1, 0, 0, 1.
            this.Write((job.nameFlags & Job.NameFlags.race)        > 0 ? 1 : 0);
            this.Write((job.nameFlags & Job.NameFlags.corporation) > 0 ? 1 : 0);
            this.Write((job.nameFlags & Job.NameFlags.shipType)    > 0 ? 1 : 0);
            this.Write((job.nameFlags & Job.NameFlags.shipVariant) > 0 ? 1 : 0);
			
			this.Write(job.wingID);
			this.Write(job.wareListIndex);
			this.Write(job.maxJumpRange);
			this.Write(job.idleRate);
			this.Write(job.respawnTime);
            // An empty or null subtype is written as -1, which JobLoader turns back into an empty
            // string.
            this.Write(string.IsNullOrEmpty(job.shipSubtype) ? "-1" : job.shipSubtype);

            // For example, a version 14 job with M2 and TL writes 0,1,0,0,0,0,0,0,0,0,1; for
            // version 10 the two M7 and M8 zeros are left out.
            this.Write((job.shipClass & Job.ShipClass.M1) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.M2) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.M3) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.M4) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.M5) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.M6) > 0 ? 1 : 0);
            if (job.version >= 14)
            {
                this.Write((job.shipClass & Job.ShipClass.M7) > 0 ? 1 : 0);
                this.Write((job.shipClass & Job.ShipClass.M8) > 0 ? 1 : 0);
            }
            this.Write((job.shipClass & Job.ShipClass.TP) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.TS) > 0 ? 1 : 0);
            this.Write((job.shipClass & Job.ShipClass.TL) > 0 ? 1 : 0);

            if (job.version >= 14)
            {
                this.Write(job.specialTLFlag);
            }

            // The manufacturer order has pirate after xenon, then atf and terran from version 14,
            // then yaki above version 8, as JobLoader reads it.
            this.Write((job.manufacturer & Job.Race.argon)  > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.boron)  > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.split)  > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.paranid) > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.teladi) > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.xenon)  > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.pirate) > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.khaak)  > 0 ? 1 : 0);
            this.Write((job.manufacturer & Job.Race.goner)  > 0 ? 1 : 0);
            if (job.version >= 14)
            {
                this.Write((job.manufacturer & Job.Race.atf)    > 0 ? 1 : 0);
                this.Write((job.manufacturer & Job.Race.terran) > 0 ? 1 : 0);
            }
            if (job.version > 8)
            {
                this.Write((job.manufacturer & Job.Race.yaki) > 0 ? 1 : 0);
            }

            this.Write((job.shipVariant & Job.ShipVariant.basic) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.vanguard) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.sentinel) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.raider) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.hauler) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.miner) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.superFreighter) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.tanker) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.tug) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.luxuryCruiser) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.slaveTransport) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.milTransport) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.XL) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.extended) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.tanker2) > 0 ? 1 : 0);
            this.Write((job.shipVariant & Job.ShipVariant.superFreighter2) > 0 ? 1 : 0);
            if (job.version >= 9)
            {
                this.Write((job.shipVariant & Job.ShipVariant.M3plus) > 0 ? 1 : 0);
            }

			this.Write(job.colorHue);
            this.Write(job.colorSaturation);
            this.Write(job.chanceRandomRace);

            this.Write((job.sectorFlags & Job.SectorFlags.isOwnersSector) > 0 ? 1 : 0);
            this.Write((job.sectorFlags & Job.SectorFlags.isCoreSector) > 0 ? 1 : 0);
            this.Write((job.sectorFlags & Job.SectorFlags.hasShipYard) > 0 ? 1 : 0);
            this.Write((job.sectorFlags & Job.SectorFlags.hasOwnersStations) > 0 ? 1 : 0);
            this.Write((job.sectorFlags & Job.SectorFlags.notEnemySector) > 0 ? 1 : 0);
            this.Write((job.sectorFlags & Job.SectorFlags.isBorderSector) > 0 ? 1 : 0);

            if (job.version >= 14)
            {
                this.Write(job.limitToXUniverseRaces);
            }
            if (job.version >= 16)
            {
                this.Write(job.apUnkVal1);
            }

            // sectorFlagsInverted is written in every version, after the version 14 and 16 extras.
            this.Write(job.sectorFlagsInverted);

            // X precedes Y, matching the order in which JobLoader builds the Point.
            this.Write(job.sectorCoords.X);
            this.Write(job.sectorCoords.Y);


            this.Write((job.shipCreateFlags & Job.CreateFlags.inShipyard) > 0 ? 1 : 0);
            this.Write((job.shipCreateFlags & Job.CreateFlags.inGate) > 0 ? 1 : 0);
            this.Write((job.shipCreateFlags & Job.CreateFlags.insideSector) > 0 ? 1 : 0);
            this.Write((job.shipCreateFlags & Job.CreateFlags.outsideSector) > 0 ? 1 : 0);
            this.Write((job.shipCreateFlags & Job.CreateFlags.createNull) > 0 ? 1 : 0);

            this.Write(job.chanceShipDocked);

            this.Write(job.expansionsOther);
            this.Write(job.extensionsFreight);
            this.Write(job.extensionsSpeed);
            this.Write(job.extensionsSteering);

            this.Write(job.rotationAccelLimit);

            // Owner races end with pirate, after the optional atf, terran and yaki values, unlike
            // the manufacturer order.
            this.Write((job.ownerRace & Job.Race.argon)  > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.boron)  > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.split)  > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.paranid) > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.teladi) > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.xenon)  > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.khaak)  > 0 ? 1 : 0);
            this.Write((job.ownerRace & Job.Race.goner)  > 0 ? 1 : 0);
            if (job.version >= 14)
            {
                this.Write((job.ownerRace & Job.Race.atf)    > 0 ? 1 : 0);
                this.Write((job.ownerRace & Job.Race.terran) > 0 ? 1 : 0);
            }
            if (job.version > 8)
            {
                this.Write((job.ownerRace & Job.Race.yaki) > 0 ? 1 : 0);
            }
            this.Write((job.ownerRace & Job.Race.pirate) > 0 ? 1 : 0);

            this.Write(job.shieldValue);
            this.Write(job.laserValue);

            // fighterDrone is written before the forbidden weapons, even though it is an allowed
            // weapon flag.
            this.Write((job.allowedWeapons & Job.AllowedWeapons.fighterDrone) > 0 ? 1 : 0);

            this.Write((job.forbiddenWeapons & Job.ForbiddenWeapons.impulseRayEmmiter) > 0 ? 1 : 0);
            this.Write((job.forbiddenWeapons & Job.ForbiddenWeapons.particleAcceleratorCannon) > 0 ? 1 : 0);
            this.Write((job.forbiddenWeapons & Job.ForbiddenWeapons.plasmaThrower) > 0 ? 1 : 0);
            this.Write((job.forbiddenWeapons & Job.ForbiddenWeapons.photonPulseCannon) > 0 ? 1 : 0);
            this.Write((job.forbiddenWeapons & Job.ForbiddenWeapons.kyonEmmiter) > 0 ? 1 : 0);
            if (job.version >= 16)
            {
                this.Write(job.apUnkVal2);
            }

            this.Write((job.allowedWeapons & Job.AllowedWeapons.massDriver) > 0 ? 1 : 0);
            this.Write((job.allowedWeapons & Job.AllowedWeapons.psg) > 0 ? 1 : 0);
            this.Write((job.allowedWeapons & Job.AllowedWeapons.ionDisruptor) > 0 ? 1 : 0);
            if (job.version >= 14)
            {
                this.Write((job.allowedWeapons & Job.AllowedWeapons.unk1) > 0 ? 1 : 0);
                this.Write((job.allowedWeapons & Job.AllowedWeapons.unk2) > 0 ? 1 : 0);
            }
            this.Write((job.allowedWeapons & Job.AllowedWeapons.flak) > 0 ? 1 : 0);
            this.Write((job.allowedWeapons & Job.AllowedWeapons.ih) > 0 ? 1 : 0);

            this.Write((job.allowedWeapons & Job.AllowedWeapons.miningLaser) > 0 ? 1 : 0);
            this.Write((job.allowedWeapons & Job.AllowedWeapons.tractorBeam) > 0 ? 1 : 0);
            this.Write((job.allowedWeapons & Job.AllowedWeapons.repairLaser) > 0 ? 1 : 0);
            this.Write(job.selectWeapons);

            this.Write(job.tradeSkillLevel);
            this.Write(job.aggresionLevel);
            this.Write(job.moraleLevel);
            this.Write(job.flightSkillLevel);

            this.Write(job.npcID);
            this.Write(job.isInvincible);
            if (job.version >= 16)
            {
                this.Write(job.apUnkVal3);
            }
            this.Write(job.isHiddenPirate);
            this.Write(job.destroyOOS);
            this.Write(job.rebuildInNewSector);
            this.Write(job.flyAtAverageSpped);
            if (job.version >= 16)
            {
                this.Write(job.apUnkVal4);
            }

            // Classification becomes three booleans, at most one of them true, followed by the
            // fighter value. A job whose classification is none of the four writes all of them
            // false.
            this.Write(job.shipClassification == Job.ShipClassification.military);
            this.Write(job.shipClassification == Job.ShipClassification.trader);               
            this.Write(job.shipClassification == Job.ShipClassification.civilian);

            // Called on writer directly with a second argument that is true only for version 9.
            // This is the pair JobLoader reads with LoadIntVal("fighter", version == 9).
            writer.Write(job.shipClassification == Job.ShipClassification.fighter, job.version == 9);
            // Other versions get a trailing 0 written with the flag set, which JobLoader reads and
            // discards.
            if (job.version != 9)
                writer.Write(0, true);

			// Ends the line, so each job occupies its own line after the version line.
			writer.WriteLine();
		}

		/// <summary>
		/// These overloads forward to the TextWriter so that WriteJob can call this.Write for every
		/// value; the two-argument calls at the end of WriteJob go to writer directly.
		/// </summary>
		private void Write(int i)
		{
			writer.Write(i);
		}

		private void Write(string s)
		{
			writer.Write(s);
		}

		private void Write(bool b)
		{
			writer.Write(b);
		}
	}
}
