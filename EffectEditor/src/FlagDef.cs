/*
 * Pairs the names used in effect text files with the enum values they stand for, so a name can be
 * found from its value or a value from its name. FlagDefList adds those two lookups, and each miss
 * yields an empty entry rather than an exception. Three tables, one each for sub-effect flags, 3D
 * sub-effect flags and effect flags, are built once as static instances. All code that reads them
 * shares those instances.
 */
using System;
using System.Collections.Generic;


namespace GALRALIX.X3E.EffectEditor
{
    /// <summary>
    /// A single name/value entry. A null name marks the entry as empty.
    /// </summary>
    struct FlagDef<T>
    {
        public string name;
        public T value;

        /// <summary>
        /// isEmpty checks only the name, so a default-constructed FlagDef also counts as empty.
        /// </summary>
        public static readonly FlagDef<T> Empty = new FlagDef<T>(null, default(T));

        public FlagDef(string n, T val)
        {
            this.name = n;
            this.value = val;
        }

        public bool isEmpty
        {
            get { return this.name == null; }
        }
    }

    class FlagDefList<T> : List<FlagDef<T>>
    {
        /// <summary>
        /// Hides List.Find(Predicate). The string comparison is exact and case-sensitive, and the
        /// first match wins. On a miss, List.Find returns default(FlagDef), whose name is null, so
        /// callers must test isEmpty instead of checking the value.
        /// </summary>
        public new FlagDef<T> Find(string name)
        {
            return base.Find( f => f.name == name );
        }

        /// <summary>
        /// object.Equals compares the boxed values, so this works for enums and for reference
        /// types, including null. On a miss the returned value equals default(T), which can't be
        /// told apart from a real zero-valued entry by value alone, so check isEmpty.
        /// </summary>
        public new FlagDef<T> Find(T value)
        {
            return base.Find(f => object.Equals(f.value, value));
        }
    }

    class SubEffectFlags : FlagDefList<Effect.SubEffectFlags>
    {
        /// <summary>
        /// Shared singleton table, built during type initialization. It is still a mutable List, so
        /// any Add on it changes the table for every user.
        /// </summary>
        static public readonly SubEffectFlags Flags = new SubEffectFlags();

        public SubEffectFlags()
			{  
			// The "0" entry comes first, so Find(SubEffectFlags.none) returns the name "0" and
			// Find("0") returns none.
			Add(new FlagDef<Effect.SubEffectFlags>("0", Effect.SubEffectFlags.none));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_SPEEDDEPENDENT", Effect.SubEffectFlags.speedDependent));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_RELATIVESIZE", Effect.SubEffectFlags.relativeSize));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_LENSFLARE", Effect.SubEffectFlags.lensFlare));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_FADEOUT", Effect.SubEffectFlags.fadeout));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_GROW", Effect.SubEffectFlags.grow));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_GROWANDSHRINK", Effect.SubEffectFlags.growAndShrink));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_LIGHT", Effect.SubEffectFlags.light));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_NOZTEST", Effect.SubEffectFlags.noZTest));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_PROPAGATE", Effect.SubEffectFlags.propagate));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_RANDOMROT", Effect.SubEffectFlags.randomRotation));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_TIMEOUT", Effect.SubEffectFlags.timeout));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_WAVE", Effect.SubEffectFlags.wave));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_BULLETROT", Effect.SubEffectFlags.bulletRot));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_CUT", Effect.SubEffectFlags.cut));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_DISTANT", Effect.SubEffectFlags.distant));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_PARTICLEGENERATOR", Effect.SubEffectFlags.particleGenerator));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_PUSH", Effect.SubEffectFlags.push));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_CAMERARELATIVE", Effect.SubEffectFlags.cameraRelative));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_CUTACTUALSIZE", Effect.SubEffectFlags.cutActualSize));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_CUTKEEPBODY", Effect.SubEffectFlags.cutKeepBody));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_FADEOUTBODY", Effect.SubEffectFlags.fadeOutBody));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_NOSKIP", Effect.SubEffectFlags.noSkip));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_RANDOMSIZE", Effect.SubEffectFlags.randomSize));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_WRECK", Effect.SubEffectFlags.wreck));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_HULLDAMAGE", Effect.SubEffectFlags.hullDamage));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_BREAKUP", Effect.SubEffectFlags.breakUp));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_ACTUALSIZE", Effect.SubEffectFlags.actualSize));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_DEBRIS", Effect.SubEffectFlags.debris));
			Add(new FlagDef<Effect.SubEffectFlags>("EEDF_SHIELDDAMAGE", Effect.SubEffectFlags.shieldDamage));
		}
    }

    class SubEffect3DFlags : FlagDefList<Effect.ThreeDeeFlags>
    {
        static public readonly SubEffect3DFlags Flags = new SubEffect3DFlags();

        /// <summary>
        /// The 3D flags table holds only four entries, including the "0"/none mapping.
        /// </summary>
        public SubEffect3DFlags()
		{
			Add(new FlagDef<Effect.ThreeDeeFlags>("0", Effect.ThreeDeeFlags.none));
			Add(new FlagDef<Effect.ThreeDeeFlags>("I3DF_HASLENSFLARE", Effect.ThreeDeeFlags.lensFlare));
			Add(new FlagDef<Effect.ThreeDeeFlags>("I3DF_2D", Effect.ThreeDeeFlags.twoDimensional));
			// "EEDF_WAVE" is also a name in SubEffectFlags. Names are unique only within one
			// table, so a lookup must use the table that matches the field being read or written.
			Add(new FlagDef<Effect.ThreeDeeFlags>("EEDF_WAVE", Effect.ThreeDeeFlags.wave));
		}
    }

    class EffectFlags : FlagDefList<Effect.Flags>
    {
        /// <summary>
        /// Effect-level flag table, built once and shared like the two tables above.
        /// </summary>
        static public readonly EffectFlags Flags = new EffectFlags();

        public EffectFlags()
        {
			Add(new FlagDef<Effect.Flags>("0", Effect.Flags.none));
			Add(new FlagDef<Effect.Flags>("EDF_REINIT", Effect.Flags.reinit));
			Add(new FlagDef<Effect.Flags>("EDF_NODRIFT", Effect.Flags.noDrift));
			Add(new FlagDef<Effect.Flags>("EDF_NOROTATE", Effect.Flags.noRotate));
			Add(new FlagDef<Effect.Flags>("EDF_PROPAGATE", Effect.Flags.propagate));
			Add(new FlagDef<Effect.Flags>("EDF_HIDEOBJECT", Effect.Flags.hideObject));
        }
    }
}
