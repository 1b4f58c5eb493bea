/*
 * Reads a versioned text effect file into an EffectList of Effect entries, each holding a list of
 * sub-effect records, and gives these types and SubstituteDummy deep cloning. Load opens a
 * Tokenizer that keeps comment tokens, checks that the version is 1, then calls LoadEffect until
 * end of input. LoadEffect reads the header fields and then the number of records it announces
 * through LoadEffectRecord. LoadEffectRecord reads two flag strings and uses the propagate bit to
 * pick an EffectPropagation or SimpleEffect body. SkipComments stores the latest comment in
 * m_lastComment, and ReturnValidComment turns it into the effect's name.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

using X2FD = GALRALIX.X2Core.X2FD;
using GALRALIX.X2Core;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.EffectEditor
{
	internal class LoaderBase : TextLoader
	{
		/// <summary>
		/// Holds the text of the last comment token consumed by SkipComments, and stays set until
		/// ClearComment runs.
		/// </summary>
		protected string m_lastComment;

		/// <summary>
		/// Consumes a run of comment tokens and stops at end of input or at the first other token,
		/// so only the last comment's text survives.
		/// </summary>
		protected void SkipComments()
		{
			while (!eof && tok.type == BodTokenType.StringComment)
			{
				m_lastComment = tok.text;
				stream.Advance();
			}
		}

		protected void ClearComment()
		{
			m_lastComment = null;
		}

		/// <summary>
		/// Turns the stored comment into a name. For example, "// Big blast" loses its leading
		/// slashes and then its leading whitespace to give "Big blast". It returns null if nothing
		/// is stored.
		/// </summary>
		protected string ReturnValidComment()
		{
			if (m_lastComment == null)
				return (null);

			int semicolons = 0;

			foreach (char c in m_lastComment)
				if (c == ';')
					++semicolons;

			// For example, "a;b;c;" has three semicolons and yields null, while a comment with two
			// semicolons is still accepted.
			if (semicolons > 2)
				return (null); // most likely a comment with individual effect names

			int n = 0;

			while (n < m_lastComment.Length && m_lastComment[n] == '/')
				++n;

			string comment = m_lastComment.Substring(n);

			comment = comment.TrimStart();

			return (comment);
		}

		/// <summary>
		/// Joins the text of every token up to the next Semi token with nothing inserted between
		/// them, so tokens "A", "|", "B" give "A|B". It throws with the given context if input ends
		/// before a semicolon.
		/// </summary>
		protected string LoadTillSemicolon(string context)
		{
			StringBuilder sb = new StringBuilder();

			while (!eof && tok.type != BodTokenType.Semi)
			{
				sb.Append(tok.text);
				stream.Advance();
			}

			if (eof)
				throw TextLoaderException.Eof(context);

			// Consumes the semicolon itself so the next read starts at the following field.
			stream.Advance();

			return (sb.ToString());
		}
	}

	internal class EffectList : List<Effect>
	{
		/// <summary>
		/// Version number read first from the file; Load rejects any value other than 1.
		/// </summary>
		public int version;
	}

	internal class Effect : GALRALIX.X3E.ToolCommon.ListObject<Effect>
	{
		[Flags]
		public enum Flags
		{
			none = 0,
			reinit = 1,
			noDrift = 2,
			noRotate = 4,
			propagate = 8,
			hideObject = 16,
		}

		[Flags]
		public enum SubEffectFlags
		{
			none = 0,
			propagate = 1,
			speedDependent = 2,
			relativeSize = 4,
			lensFlare = 8,
			fadeout = 16,
			grow = 32,
			growAndShrink = 64,
			light = 128,
			noZTest = 256,
			randomRotation = 512,
			timeout = 1024,
			bulletRot = 2048,
			wave = 4096,
			cut = 8192,
			distant = 16384,
			particleGenerator = 32768,
			push = 65536,
			cameraRelative = 131072,
			cutActualSize = 262144,
			cutKeepBody = 524288,
			fadeOutBody = 1048576,
			noSkip = 2097152,
			randomSize = 4194304,
			wreck = 8388608,
			hullDamage = 16777216,
			breakUp = 33554432,
			actualSize = 67108864,
			debris = 134217728,
			shieldDamage = 268435456,
			/// <summary>
			/// Equals 2^30, and the value 2^29 is not defined. LoadSimpleEffect sets it when any
			/// offset component has a fractional part, such as 0.5.
			/// </summary>
			SEF_OFFSETISFLOAT = 1073741824, // not a file flag: the offset is written as floats
		}

		[Flags]
		public enum ThreeDeeFlags
		{
			none = 0,
			twoDimensional = 1,
			lensFlare = 2,
			wave = 4,
		}

		public string comment;
		public List<EffectBase> effects = new List<EffectBase>();
		public Effect.Flags flags;
		public int delay;
		public float speedMultiplier;

		public override string name
		{
			get { return (comment); }
			set { comment = value; }
		}

		/// <summary>
		/// The memberwise copy would share the effects list, so a new list is built holding a clone
		/// of each record.
		/// </summary>
		public override object CloneObject()
		{
			Effect clone = (Effect)MemberwiseClone();

			clone.effects = new List<EffectBase>(effects.Count);

			foreach (EffectBase e in effects)
				clone.effects.Add(e.Clone());

			return (clone);
		}
	}

	internal class EffectBase : ICloneable
	{
		public int index;
		public Effect.SubEffectFlags flags;
		public Effect.ThreeDeeFlags threeDeeFlags;

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// MemberwiseClone keeps the runtime type, so a SimpleEffect or EffectPropagation is copied
		/// with all its fields, which lets the subclass Clone methods simply cast the result.
		/// </summary>
		public EffectBase Clone()
		{
			EffectBase clone = (EffectBase)MemberwiseClone();

			return (clone);
		}
	}

	internal class SimpleEffect : EffectBase
	{
		public string bodyId;
		public float sizeMin;
		public float sizeMax;
		public int duration;
		public float rndSize;
		public Vector3 offset;
		public int lensFlareID;
		public int attenuation;
		public float halfSpeed;
		public int timeOffset;

		public new SimpleEffect Clone()
		{
			return ((SimpleEffect)base.Clone());
		}
	}

	internal class EffectPropagation : EffectBase
	{
		public int effectId;
		public int min;
		public int max;
		public int delayMin;
		public int delayMax;
		public int length;
		public int delay;
		public float steps;
		public int timeOffset;

		public EffectPropagation()
		{
			// The propagate bit is set at construction; LoadEffectRecord later ORs the file's
			// flags on top of it.
			base.flags = Effect.SubEffectFlags.propagate;
		}

		public new EffectPropagation Clone()
		{
			return ((EffectPropagation)base.Clone());
		}
	}

	internal class DummyList : List<SubstituteDummy>
	{
	}
	internal class SubstituteDummy : GALRALIX.X3E.ToolCommon.ListObject<SubstituteDummy>
	{
		public class State : List<Part>
		{
			public string id;
			public string bodyID;
		}

		public class Part
		{
			public string bodyID;
			public string flags;
		}

		public string groupType;
		public string bodyID;
		public string flags;
		public List<State> states { get; private set; }

		public SubstituteDummy()
		{
			this.states = new List<State>();
		}

		public override object CloneObject()
		{
			SubstituteDummy clone = (SubstituteDummy)MemberwiseClone();
			// Rebuilds each State and Part so the clone's lists can be edited without changing the
			// original.
			clone.states = states.ConvertAll(s =>
			{
				State state = new State { id = s.id, bodyID = s.bodyID };
				state.AddRange(s.ConvertAll(p => new Part { bodyID = p.bodyID, flags = p.flags }));
				return state;
			});

			return (clone);
		}

		public override string name
		{
			get { return this.bodyID; }
			set { this.bodyID = value; }
		}
	}

	internal class EffectLoader : LoaderBase
	{
		/// <summary>
		/// ParseComments makes comment tokens reach SkipComments, which the effect names depend on.
		/// </summary>
		const Tokenizer.ParseFlags FLAGS = Tokenizer.ParseFlags.ParseComments | Tokenizer.ParseFlags.Default;

		public EffectList Load(Stream stream)
		{
			this.stream = new Tokenizer(FLAGS);
			this.stream.Open(stream, Encoding.Default);

			return (Load());
		}

		public EffectList Load(string fileName)
		{
			stream = new Tokenizer(FLAGS);

			// The file is disposed when Load returns, which works because Load reads the whole
			// list before returning.
			using (X2FD.File x2File = X2FD.File.Open(fileName))
			{
				stream.Open(x2File, Encoding.Default);
				return (Load());
			}
		}

		EffectList Load()
		{
			EffectList effectList = new EffectList();
			SkipComments();

			effectList.version = LoadIntVal("version");

			if (effectList.version != 1)
				throw new DocumentVersionNotSupportedException("Unsupported file version. Expected 1, got " + effectList.version);

			// Trailing comments are skipped after each effect so that eof is reached at the real
			// end of the data.
			while (!eof)
			{
				effectList.Add(LoadEffect());
				SkipComments();
			}

			return (effectList);
		}

		Effect LoadEffect()
		{
			Effect effect = new Effect();
			SkipComments();

			effect.index = LoadIntVal("index");

			// Number of sub-effect records that follow the header; zero gives an effect with an
			// empty list.
			int effectCount = LoadIntVal("effect count");
			// tok is evaluated after LoadTillSemicolon, so error messages report the line of the
			// token after the flags' semicolon.
			effect.flags = ParseEffectFlags(LoadTillSemicolon("flags"), tok);
			effect.delay = LoadIntVal("delay");
			effect.speedMultiplier = LoadFloatVal("speedMultiplier");

			// Clearing first means only a comment directly after the header becomes the name; if
			// none follows, the comment is null.
			ClearComment();

			SkipComments();

			effect.comment = ReturnValidComment();

			for (int i = 0; i < effectCount; i++)
			{
				EffectBase simEffect = LoadEffectRecord();

				// Overwrites any loaded index with the record's 0-based position inside this
				// effect.
				simEffect.index = effect.effects.Count;
				effect.effects.Add(simEffect);
			}

			return (effect);
		}

		Effect.Flags ParseEffectFlags(string str, BodToken tok)
		{
			Effect.Flags flags = Effect.Flags.none;
			// For example, "reinit | noDrift" splits into two names that are trimmed, looked up in
			// EffectFlags.Flags and ORed to 3. An unknown name throws.
			string[] effectFlags = str.Split('|');

			foreach (string flag in effectFlags)
			{
				string f = flag.Trim();
				FlagDef<Effect.Flags> b = EffectFlags.Flags.Find(f);

				if (b.isEmpty)
					throw new ApplicationException(string.Format("Unknown effect flag '{0}' encountered at line {1}", f, tok.coords.Y));

				flags |= b.value;
			}

			return (flags);
		}

		Effect.SubEffectFlags ParseSimpleFlags(string str, BodToken tok)
		{
			Effect.SubEffectFlags flags = Effect.SubEffectFlags.none;
			string[] effectFlags = str.Split('|');

			foreach (string flag in effectFlags)
			{
				string f = flag.Trim();
				FlagDef<Effect.SubEffectFlags> b = SubEffectFlags.Flags.Find(f);

				if (b.isEmpty)
				{
					// These two names are accepted without error but add no bit.
					if ((f != "NOZTEST") && (f != "EEDF_FADOUT"))
						throw new ApplicationException(string.Format("Unknown simple effect flag '{0}' encountered at line {1}", f, tok.coords.Y));

					continue;
				}

				flags |= b.value;
			}

			return (flags);
		}

		Effect.ThreeDeeFlags Parse3DFlags(string str, BodToken tok)
		{
			Effect.ThreeDeeFlags flags = Effect.ThreeDeeFlags.none;
			string[] effectFlags = str.Split('|');

			foreach (string flag in effectFlags)
			{
				string f = flag.Trim();
				FlagDef<Effect.ThreeDeeFlags> b = SubEffect3DFlags.Flags.Find(f);

				if (b.isEmpty)
					throw new ApplicationException(string.Format("Unknown 3D flag '{0}' encountered at line {1}", f, tok.coords.Y));

				flags |= b.value;
			}

			return (flags);
		}

		EffectBase LoadEffectRecord()
		{
			SkipComments();

			Effect.SubEffectFlags simFlags = ParseSimpleFlags(LoadTillSemicolon("simple effect flags"), tok);
			Effect.ThreeDeeFlags threeDeeFlags = Parse3DFlags(LoadTillSemicolon("3d flags"), tok);

			SkipComments();

			EffectBase simEffect;

			// The propagate bit selects the record layout: nine propagation fields or the simple
			// effect fields.
			if ((simFlags & Effect.SubEffectFlags.propagate) != 0)
				simEffect = LoadPropagator();
			else
				simEffect = LoadSimpleEffect();

			// ORing keeps bits already set by the constructor or by LoadSimpleEffect, such as
			// SEF_OFFSETISFLOAT.
			simEffect.flags |= simFlags;
			simEffect.threeDeeFlags = threeDeeFlags;

			return (simEffect);
		}

		EffectBase LoadPropagator()
		{
			EffectPropagation prop = new EffectPropagation();

			// Fields are read strictly in file order, so this sequence must match the layout
			// exactly.
			prop.effectId = LoadIntVal("effectId");
			prop.min = LoadIntVal("min");
			prop.max = LoadIntVal("max");
			prop.delayMin = LoadIntVal("delayMin");
			prop.delayMax = LoadIntVal("delayMax");
			prop.length = LoadIntVal("length");
			prop.delay = LoadIntVal("delay");
			prop.steps = LoadFloatVal("steps");
			prop.timeOffset = LoadIntVal("timeOffset");

			return (prop);
		}

		EffectBase LoadSimpleEffect()
		{
			SimpleEffect eff = new SimpleEffect();

			eff.bodyId = LoadIdent("bodyId");

			eff.sizeMin = LoadFloatVal("sizeMin");
			eff.sizeMax = LoadFloatVal("sizeMax");
			eff.duration = LoadIntVal("duration");
			eff.rndSize = LoadFloatVal("rndSize");
			eff.offset.x = LoadFloatVal("offset x");
			eff.offset.y = LoadFloatVal("offset y");
			eff.offset.z = LoadFloatVal("offset z");
			// The remainder by 1 is nonzero for any fractional value, for example 2.5 % 1 = 0.5
			// and -2.5 % 1 = -0.5.
			if (eff.offset.x % 1 != 0 || eff.offset.y % 1 != 0 || eff.offset.z % 1 != 0)
				eff.flags |= Effect.SubEffectFlags.SEF_OFFSETISFLOAT;
			eff.lensFlareID = LoadIntVal("lensFlareID");
			eff.attenuation = LoadIntVal("attenuation");
			eff.halfSpeed = LoadFloatVal("halfSpeed");
			eff.timeOffset = LoadIntVal("timeOffset");

			return (eff);
		}
	}
}
