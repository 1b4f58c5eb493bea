/*
 * Caches the game's parsed type files by object type. On the first request, GetFile loads a file
 * from the types folder of Program's file system, stores the untyped list, and then converts it to
 * the caller's element type. Clear drops the cache, so the next request reads the files again.
 * Wares come from six files that are merged into one list, each entry marked with the ware type of
 * its file. SafeGetFile turns any failure into null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GALRALIX.X3E.TObjects
{
    /// <summary>
    /// Loads the game's type files from the virtual file system, each once, and keeps them until Clear.
    /// </summary>
    public class TFileRepository
    {
        /// <summary>
        /// The two arrays are paired by index: the file at position i holds wares of the type at
        /// position i. Both must keep the same length and order.
        /// </summary>
        private static readonly string[] WARE_FILES = { "TWareE", "TWareB", "TWareF", "TWareM", "TWareT", "TWareN" };
        private static readonly WareType[] WARE_TYPES = { WareType.energy, WareType.biological, WareType.food, WareType.mineral, WareType.technology, WareType.natural };

        private Dictionary<TObjectType, TObjectList<TObject>> typeFiles = new Dictionary<TObjectType, TObjectList<TObject>>();

        public void Clear()
        {
            typeFiles.Clear();
        }

        public TObjectList<T> GetFile<T>(TObjectType type) where T : TObject
        {
            TObjectList<TObject> list;
            if (!typeFiles.TryGetValue(type, out list))
            {
                // A failed load throws before the list is stored, so nothing is cached and the
                // next call tries again.
                list = type == TObjectType.ware ? LoadWares() : Load(type);
                typeFiles[type] = list;
            }
            return list.ConvertAll<T>();
        }

        public TObjectList<T> SafeGetFile<T>(TObjectType type) where T : TObject
        {
            try
            {
                return GetFile<T>(type);
            }
            catch
            {
                // Every exception becomes null, whether from an unknown type or a failed read, so
                // callers must check the result.
                return null;
            }
        }

        private static TObjectList<TObject> Load(TObjectType type)
        {
            switch (type)
            {
                case TObjectType.laser: return Load(new TLaserLoader(), "TLaser");
                case TObjectType.missile: return Load(new TMissileLoader(), "TMissiles");
                case TObjectType.ship: return Load(new TShipLoader(), "TShips");
                case TObjectType.cockpit: return Load(new TCockpitLoader(), "TCockpits");
                case TObjectType.shield: return Load(new TShieldLoader(), "TShields");
                case TObjectType.background: return Load(new TBackgroundsLoader(), "TBackgrounds");
                case TObjectType.bullet: return Load(new TBulletLoader(), "TBullets");
                case TObjectType.factory: return Load(new TFactoryLoader(), "TFactories");
                case TObjectType.dock: return Load(new TDockLoader(), "TDocks");
                case TObjectType.special: return Load(new TSpecialLoader(), "TSpecial");
                // Gates are read with the same loader as TSpecial.
                case TObjectType.gate: return Load(new TSpecialLoader(), "TGates");
                default: throw new ArgumentException(string.Format("No type file is known for '{0}'.", type));
            }
        }

        private static TObjectList<TObject> Load(ITFileLoader loader, string name)
        {
            // The stream is closed when the loader returns, even if it throws.
            using (Stream s = Program.fileSystem.OpenFile(@"types\" + name))
            {
                return loader.Load(s);
            }
        }

        private static TObjectList<TObject> LoadWares()
        {
            TObjectList<TObject> wares = null;
            // Example: entries of TWareE are marked energy and that list becomes the result.
            // TWareB's entries are then marked biological and appended, and so on through TWareN.
            for (int i = 0; i < WARE_FILES.Length; i++)
            {
                TObjectList<TObject> part = Load(new TWareLoader(), WARE_FILES[i]);
                foreach (TWare w in part)
                {
                    w.type = WARE_TYPES[i];
                }
                if (wares == null)
                {
                    wares = part;
                }
                else
                {
                    wares.AddRange(part);
                }
            }
            return wares;
        }
    }
}
