/*
 * Reads ship entries for TObjectLoader and lists versions 48 and 50 as supported. A ship is read
 * as scalar fields, then six turret slots after a built-in cockpit turret, then the turret count,
 * per-turret model data, and gun groups with their weapons. Reads are positional, so every value,
 * even a discarded one, must be read in order. Each stage rethrows failures tagged with its own
 * index, and OnLoadObject wraps them again with the ship index.
 */
using System;

namespace GALRALIX.X3E.TObjects
{
	public class TShipLoader : TObjectLoader<TShip>
	{
		public TShipLoader() : base()
		{
			supportedVersions = new int[]{48, 50};
		}

		protected override TShip OnLoadObject(int objectIndex)
		{
			try
			{
				return LoadShip();
			}
			catch (Exception e)
			{
				throw new ApplicationException(String.Format("Error loading ship {0}:\n\n{1}", objectIndex, e.Message), e);
			}
		}

		private TShip LoadShip()
		{
			var ship = new TShip(version);
			LoadTObjectBegin(ship);
			ship.speed = LoadIntVal("speed");
			ship.acceleration = LoadIntVal("acceleration");
			ship.engineSound = LoadIntVal("engineSound");
			ship.averageReactionDelay = LoadIntVal("averageReactionDelay");
			ship.engineEffect = LoadIntVal("engineEffect");
			ship.engineGlowEffect = LoadIntVal("engineGlowEffect");
			ship.power = LoadIntVal("power");
			ship.soundVolumeMin = LoadIntVal("soundVolumeMin");
			ship.soundVolumeMax = LoadIntVal("soundVolumeMax");
			ship.modelScene = LoadIdent("modelScene");
			ship.cockpitScene = LoadIdent("cockpitScene");
			ship.laserMask = (uint)LoadIntVal("laserMask");
			// Read only to step past the value; weapons come from the gun groups instead.
			LoadIntVal("gunCount");
			ship.laserEnergy = LoadIntVal("laserEnergy");
			ship.laserRechargeRate = LoadFloatVal("laserRechargeRate");
			ship.shieldType = LoadIntVal("shieldType");
			ship.maxNumOfShileds = LoadIntVal("maxNumOfShileds");
			ship.missileMask = (uint)LoadIntVal("missileMask");
			ship.maxMissileCountNPC = LoadIntVal("maxMissileCountNPC");
			ship.extensionsSpeed = LoadIntVal("extensionsSpeed");
			ship.extensionsSteering = LoadIntVal("extensionsSteering");
			ship.cargoMin = LoadIntVal("cargoMin");
			ship.cargoMax = LoadIntVal("cargoMax");
			ship.wareListID = LoadIntVal("wareListID");
			// The cockpit turret is added without reading any data, so the list holds seven
			// turrets after the loop, before trimming.
			ship.turrets.Add(new TShip.Turret(0, TShip.TurretPosition.Cockpit));
			for (int i = 0; i < 6; ++i)
			{
				ship.turrets.Add(new TShip.Turret(LoadIntVal("cockpit index"), (TShip.TurretPosition)LoadIntVal("turret position")));
			}
			ship.numDockingSlots = LoadIntVal("numDockingSlots");
			ship.maxCargoSize = (WareSize)LoadIntVal("maxCargoSize");
			ship.race=LoadIntVal("race");
			ship.hullStrength = LoadIntVal("hullStrength");
			ship.explosionDefinition = LoadIntVal("explosionDefinition");
			ship.explosionBodyDefinition = LoadIntVal("explosionBodyDefinition");
			ship.particleEmitter = LoadIntVal("particleEmitter");
			ship.variantIndex = LoadIntVal("variationIndex");
			ship.rotationAcceleration = LoadIntVal("rotationAcceleration");
			ship.shipClass = LoadIdent("shipType");
			// Trims the seven turrets to the declared count; for example, turretCount 3 keeps the
			// cockpit and the first two read slots, a count of seven or more keeps all of them,
			// and zero removes every one.
			int turretCount = LoadIntVal("turretCount");
			while (ship.turrets.Count > turretCount)
				ship.turrets.RemoveAt(ship.turrets.Count - 1);
			LoadTurrets(ship);
			LoadGunGroups(ship);
			LoadTObjectEnd(ship);
			return ship;
		}

		/// <summary>
		/// Reads one record per remaining turret. Of the two index values only the second is kept,
		/// and -1 marks the turret as special.
		/// </summary>
		void LoadTurrets(TShip ship)
		{
			int index = 0;
			try
			{
				for (index = 0; index < ship.turrets.Count; ++index)
				{
					int sign = LoadIntVal("index");
					sign = LoadIntVal("index2");
					ship.turrets[index].special = sign == -1;
					ship.turrets[index].modelFile = LoadIdent("modelFile");
					ship.turrets[index].sceneNodeIndex = LoadIntVal("sceneNodeIndex");
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(String.Format("Error loading turret {0}:\n\n{1}", index, e.Message), e);
			}
		}

		/// <summary>
		/// A positive group count ensures at least the cockpit turret exists, because groups past
		/// the last turret fall back to turret 0. For example, with two turrets, groups 2 and 3 add
		/// their weapons to turret 0. The first three values of each group are read only to step
		/// past them.
		/// </summary>
		void LoadGunGroups(TShip ship)
		{
			int tg = LoadIntVal("numGG");
			if(tg>0)
			{
				if (ship.turrets.Count == 0)
					ship.turrets.Add(new TShip.Turret(0, TShip.TurretPosition.Cockpit));
			}
			int index = 0;
			try
			{
				for (index = 0; index < tg; ++index)
				{
					LoadIntVal("first index");
					LoadIntVal("num lasers");
					LoadIntVal("index");
					int count = LoadIntVal("numWeapons");
					LoadWeapons(ship.turrets[index>=ship.turrets.Count? 0 : index], count);
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(String.Format("Error loading Weapon Group {0}:\n\n{1}", index, e.Message), e);
			}
		}

		/// <summary>
		/// Appends count weapons to the turret, each read as a discarded index, a laser count and
		/// two model-name and scene-node pairs; a count of zero or less reads nothing.
		/// </summary>
		void LoadWeapons(TShip.Turret turret, int count)
		{
			int index = 0;
			try
			{
				for (index = 0; index < count; ++index)
				{
					TShip.Weapon weapon = new TShip.Weapon();
					int s = LoadIntVal("index");
					weapon.numLasers = LoadIntVal("numLasers");
					weapon.modelName1 = LoadIdent("modelName1");
					weapon.sceneNode1 = LoadIntVal("sceneNode1");
					weapon.modelName2 = LoadIdent("modelName2");
					weapon.sceneNode2 = LoadIntVal("sceneNode2");
					turret.weapons.Add(weapon);
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException(String.Format("Error loading Weapon {0}:\n\n{1}", index, e.Message), e);
			}
		}

	}

}
