/*
 * Writes a ParticleList as a text file using the Write and WriteLine helpers inherited from the
 * base text writer. The output starts with a header comment, the optional initialText and the
 * list's version, then a comment block describing the field layout. After that come the
 * generators, each followed by its emitters. Generators with any flag set, or emitters with flags
 * other than PEDF_2D and PEDF_TRAIL, make the writer throw partway through the output.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using GALRALIX.X2Core;
using GALRALIX.X2Core.Text;


namespace GALRALIX.X3E.EffectEditor
{
    class ParticleWriter : GALRALIX.X2Core.Text.TextWriter
    {
        public string initialText;

        public void Write(Stream stream, ParticleList particles)
        {
            // Encoding.Default depends on the runtime and the machine, so non-ASCII comment text
            // may be encoded differently on other systems.
            this.stream = new StreamWriter(stream, Encoding.Default);

            this.stream.WriteLine("// Particle generator file");
            // initialText is written verbatim, so any comment markers it needs must already be
            // part of the string.
            if (!String.IsNullOrEmpty(this.initialText))
                this.stream.WriteLine(this.initialText);
            Write(particles.version);
            WriteLine();
            WriteLine();

            this.stream.WriteLine("// Format:");
            this.stream.WriteLine("// PGDescID;NumParticleEmitters;PGDFlags;");
            this.stream.WriteLine("//   ParticleEmitter Def:");
            this.stream.WriteLine("//   MatID;u1;v1;u2;v2;Density;RndVariation;DirX;DirY;DirZ;MinSpeed;MaxSpeed;Lifetime;MinSize;MaxSize;");
            WriteLine();

            foreach (ParticleGenerator p in particles)
            {
                Write(p);
                WriteLine();
            }
        }

        void Write(ParticleGenerator p)
        {
            if (!string.IsNullOrEmpty(p.comment))
                stream.WriteLine("// " + p.comment);
            // The header line is the description ID, then the emitter count, which is taken from
            // the list so it always matches the emitter lines that follow.
            Write(p.descriptionID);
            Write(p.emitters.Count);

            // Only generators with no flags can be written. Any other value throws, and the text
            // already written for earlier generators is not undone.
            if (p.flags != ParticleGenerator.Flags.none)
                throw new ApplicationException("Dont know how to write particle flags: " + p.flags.ToString());

            // The flags column is always "NULL", followed by a trailing comment that shows the
            // generator's index.
            Write("NULL");
            stream.Write(" // idx " + p.index.ToString());
            WriteLine();

            foreach (ParticleEmitter pe in p.emitters)
            {
                Write(pe);
                WriteLine();
            }
        }

        void Write(ParticleEmitter e)
        {
            ParticleEmitter.Flags allowedFlags = ParticleEmitter.Flags.PEDF_2D | ParticleEmitter.Flags.PEDF_TRAIL;
            // OR-ing with the mask leaves it unchanged only if no bit outside PEDF_2D|PEDF_TRAIL
            // is set. For example, PEDF_TRAIL alone passes, but any other bit widens the result
            // and throws.
            if ((e.flags | allowedFlags) != allowedFlags)
                throw new ApplicationException("Unsupported Particle emitter flags encountered: " + e.flags.ToString());
            
            string flags = null;
            if (e.flags == ParticleEmitter.Flags.PEDF_NOFLAG)
                flags = "NULL";
            // The flag text is built in the order TRAIL then 2D, so having both bits gives
            // "PEDF_TRAIL|PEDF_2D".
            if ((e.flags & ParticleEmitter.Flags.PEDF_TRAIL) > 0)
                flags = "PEDF_TRAIL";
            if ((e.flags & ParticleEmitter.Flags.PEDF_2D) > 0)
            {
                if (flags != null)
                    flags += "|";
                flags += "PEDF_2D";
            }

            Write(flags);
            // The fixed fields follow the column order given in the "// Format:" header written
            // above.
            Write(e.materialID);
            Write(e.uv1.u);
            Write(e.uv1.v);
            Write(e.uv2.u);
            Write(e.uv2.v);
            Write(e.density);
            Write(e.randomVariation);
            Write(e.direction.x);
            Write(e.direction.y);
            Write(e.direction.z);
            Write(e.speedMin);
            Write(e.speedMax);
            Write(e.lifetime);
            Write(e.sizeMin);
            Write(e.sizeMax);

            // Extra properties come after the fixed fields as "name: value", in the order the
            // collection yields them. The invariant culture keeps decimals written with a period
            // on every machine.
            foreach (ParticleEmitter.Property p in e.properties.Values)
            {
                Write(string.Format("{0}: {1}", p.name, Convert.ToString(p.value, CultureInfo.InvariantCulture)));
            }
        }
    }
}
