/*
 * Reads a particle file, from a stream or an X2FD file, into a ParticleList. The file must start
 * with version 1, followed by particle generators until end of input. Each generator has a
 * description ID, an emitter count, flags and an optional comment, followed by that many emitters.
 * An emitter has fixed flags and numeric fields, then any number of name/value property pairs, and
 * each value is converted to an int or a double when DynamicProperties types the name that way.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;

using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.Text;
using GALRALIX.X3E.ObjectProperties;

using Point = System.Drawing.Point;

namespace GALRALIX.X3E.EffectEditor
{
    internal class ParticleLoader : LoaderBase
    {
        /// <summary>
        /// Unlike the dummy loader, this tokenizer also enables UseRealValues, and the format
        /// relies on float fields such as uv, density and direction.
        /// </summary>
        private const Tokenizer.ParseFlags
            FLAGS = Tokenizer.ParseFlags.ParseComments |
            Tokenizer.ParseFlags.Default |
            Tokenizer.ParseFlags.UseRealValues;

        public ParticleList Load(Stream stream)
        {
            this.stream = new Tokenizer(FLAGS);
            this.stream.Open(stream, Encoding.Default);
            return Load();
        }

        public ParticleList Load(string fileName)
        {
            stream = new Tokenizer(FLAGS);

            using (GALRALIX.X2Core.X2FD.File file =
                GALRALIX.X2Core.X2FD.File.Open(fileName))
            {
                stream.Open(file, Encoding.Default);
                return Load();
            }
        }

        private ParticleList Load()
        {
            ParticleList a = new ParticleList();

            // get version
            SkipComments();

            // Comments before the version are skipped; any version other than 1 throws
            // DocumentVersionNotSupportedException.
            a.version = LoadIntVal("version");
            if (a.version != 1)
                throw new DocumentVersionNotSupportedException(
                    "Unsupported file version. Expected 1, got " +
                    a.version.ToString());

            int idx = 0;
            while (!eof)
            {
                SkipComments();
                if (eof)
                    break;

                ParticleGenerator g = LoadParticle();
                a.Add(g);
                // The index is set after Add and starts at 1: the first generator gets 1, the
                // second 2.
                g.index = ++idx;
            }

            return a;
        }

        private ParticleGenerator LoadParticle()
        {
            ParticleGenerator g = new ParticleGenerator();

            // A comment found before the description ID belongs to the generator; if none is
            // found, one placed after the flags is used instead.
            g.comment = ReturnValidComment();
            g.descriptionID = LoadIntVal("descID");

            int numEmitters = LoadIntVal("numEmitters");

            string flags = LoadTillSemicolon("flags");
            // Only NULL (in any case) is accepted, and it leaves the flags unchanged. Any other
            // entry throws, including the single empty entry that Split produces when the flags
            // text is empty.
            string[] fl = flags.Split('|');
            foreach (string s in fl)
            {
                if (string.Compare(s, "NULL", true) == 0)
                    g.flags = g.flags;
                else
                    throw new ApplicationException("Unknown particle flag encountered: " + s);
            }

            if (string.IsNullOrEmpty(g.comment))
            {
                SkipComments();
                g.comment = ReturnValidComment();
            }
            if (g.comment != null && g.comment.StartsWith("idx "))
                g.comment = null; // the index ParticleWriter notes after the flags

            for (int i = 0; i < numEmitters; i++)
            {
                SkipComments();

                ParticleEmitter e = LoadEmitter();
                // Emitter indexes start at 0, while generator indexes start at 1.
                e.index = i;

                g.emitters.Add(e);
            }

            return g;
        }

        private ParticleEmitter LoadEmitter()
        {
            ParticleEmitter e = new ParticleEmitter();

            // NULL changes nothing, PEDF_2D and PEDF_TRAIL are OR'd in case-insensitively, and
            // anything else throws with the current line. For example, "PEDF_2D|PEDF_TRAIL" sets
            // both bits.
            string flags = LoadTillSemicolon("flags");
            string[] fl = flags.Split('|');
            foreach (string s in fl)
            {
                if (string.Compare(s, "NULL", true) == 0)
                    e.flags = e.flags;
                else if (string.Compare(s, "PEDF_2D", true) == 0)
                    e.flags |= ParticleEmitter.Flags.twoDimensional;
                else if (string.Compare(s, "PEDF_TRAIL", true) == 0)
                    e.flags |= ParticleEmitter.Flags.trail;
                else
                    throw new ApplicationException(String.Format("Unknown particle emitter flag encountered: '{0}' at line {1}.", s, tok.coords.Y));
            }

            e.materialID = LoadIntVal("materialID");

            e.uv1.u = LoadFloatVal("uv1 u");
            e.uv1.v = LoadFloatVal("uv1 v");

            e.uv2.u = LoadFloatVal("uv2 u");
            e.uv2.v = LoadFloatVal("iv2 v");

            e.density = LoadFloatVal("density");
            e.randomVariation = LoadFloatVal("randomVariation");

            e.direction.x = LoadFloatVal("dir x");
            e.direction.y = LoadFloatVal("dir y");
            e.direction.z = LoadFloatVal("dir z");

            // Speed, lifetime and size fields are read as integers, unlike the float fields above.
            e.speedMin = LoadIntVal("speedMin");
            e.speedMax = LoadIntVal("speedMax");

            e.lifetime = LoadIntVal("lifetime");

            e.sizeMin = LoadIntVal("sizeMin");
            e.sizeMax = LoadIntVal("sizeMax");

            // Properties are read while the token just passed is an identifier and the current
            // token is of type value. The identifier becomes the name, one more token is skipped,
            // and the value is read with LoadIdent.
            ClearComment(); // what was read so far belongs to this generator
            while (!tok.isEmpty)
            {
                SkipComments();
                if (eof)
                    break;

                stream.Advance();

                if (stream.previous.type == BodTokenType.Ident && tok.type == BodTokenType.value)
                {
                    ParticleEmitter.Property prop = new ParticleEmitter.Property();
                    prop.name = stream.previous.text;
                    stream.Advance();
                    prop.value = LoadIdent("value");

                    // transform value to some supported type
                    ConvertProperty(prop);

                    e.properties.Add(prop.name, prop);

                    ClearComment();
                }
                else
                {
                    // Steps back over the token consumed by the probe, so the next emitter or
                    // generator starts reading at it.
                    stream.Advance(-1);
                    break;
                }
            }

            return e;
        }

        /// <summary>
        /// Looks up the expected type by property name. Int values are parsed with
        /// Conversion.TryParseInt; Float values are parsed as doubles in the invariant culture, so
        /// "0.5" becomes 0.5 in every locale. Other types and values that fail to parse keep their
        /// text.
        /// </summary>
        private void ConvertProperty(ParticleEmitter.Property p)
        {
            ObjectPropertyType type =
                DynamicProperties.GetValueTypeFromName(p.name);

            int intValue;
            double dblValue;

            switch (type)
            {
                default:
                    return;
                case ObjectPropertyType.Int:
                    if (Conversion.TryParseInt(
                        Convert.ToString(p.value), out intValue))
                        p.value = intValue;
                    return;
                case ObjectPropertyType.Float:
                    if (double.TryParse(
                        Convert.ToString(p.value),
                        NumberStyles.Float,
                        CultureInfo.InvariantCulture,
                        out dblValue))
                        p.value = dblValue;
                    break;
            }
        }
    }
}
