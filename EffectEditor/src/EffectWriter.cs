/*
 * Writes an EffectList in text form: a fixed comment line, optional initialText, the list version,
 * a format description in comment lines, then every effect in enumeration order. Each effect gives
 * a header line and, for each element, two indented lines. The first holds flags and 3D flags with
 * an index comment. The second holds either propagation fields or simple-effect fields, depending
 * on the element's runtime type. Flag enums are written by name through three matching helpers
 * that join the names of their matching flag definitions.
 */
using System;
using System.Text;
using GALRALIX.X2Core.Text;
using System.IO;

namespace GALRALIX.X3E.EffectEditor
{
    class EffectWriter : GALRALIX.X2Core.Text.TextWriter
    {
        public string initialText;

        public void Write(Stream stream, EffectList effects)
        {
            this.stream = new StreamWriter(stream, Encoding.Default);

            this.stream.WriteLine("// Effect file");
            if (!string.IsNullOrEmpty(initialText))
            {
                this.stream.WriteLine(initialText);
            }
            Write(effects.version);
            WriteLine();
            WriteLine();

            this.stream.WriteLine("// Format: ");
            this.stream.WriteLine("// Each description starts with the number of the effect");
            this.stream.WriteLine("// effectnr;numelements;effectflags;");
            this.stream.WriteLine("//     Each effect description element consists of the following:");
            this.stream.WriteLine("//     flags;i3dflags;partdelay;partspeedmultiplier;");
            this.stream.WriteLine("//     bodyid;minsize;maxsize;duration;rndsize;xoffset;yoffset;zoffset;lensflarenr;atten;halfspeed;time offset;");
            this.stream.WriteLine("//");
            this.stream.WriteLine("// If the EEDF_PARTICLEGENERATOR flag is set, the lensflarenr is interpreted as particlenr");
            this.stream.WriteLine("//");
            this.stream.WriteLine("// If the EEDF_PROPAGATE flag is set, the effect element description is read as follows instead:");
            this.stream.WriteLine("//     flags;i3dflags;");
            this.stream.WriteLine("//     prop effect id;min props;max props;min prop delay;max prop delay;prop length;prop delay;prop steps; time offset");

            WriteLine();

            foreach (Effect e in effects)
            {
                Write(e);
            }
        }

        void Write(Effect e)
        {
            Write(e.index);
            Write(e.effects.Count);
            Write(e.flags);
            Write(e.delay);
            Write(e.speedMultiplier);
            // The name follows the values as a trailing // comment, so the numeric fields stay
            // first on the line.
            stream.WriteLine(" // " + e.name);

            foreach (EffectBase b in e.effects)
            {
                Write(b);
            }

            WriteLine();
        }

        void Write(EffectBase b)
        {
            // The two-space indent on the flag line and the four-space indent on the value line
            // show that the element belongs to the effect header above it.
            stream.Write("  ");
            Write(b.flags);
            Write(b.threeDeeFlags);
            stream.WriteLine(" // idx " + b.index.ToString());

            stream.Write("    ");

            // Any element that is not an EffectPropagation is cast to SimpleEffect, so any other
            // EffectBase subtype would make that cast throw InvalidCastException.
            if (b is EffectPropagation)
            {
                Write((EffectPropagation)b);
            }
            else
            {
                Write((SimpleEffect)b);
            }

            WriteLine();
        }

        void Write(SimpleEffect e)
        {
            Write(e.bodyId);
            Write(e.sizeMin);
            Write(e.sizeMax);
            Write(e.duration);
            Write(e.rndSize);
            // Offsets are written as floats only when SEF_OFFSETISFLOAT is set. Otherwise each
            // component is cast to int, truncating toward zero, so 2.7 becomes 2 and -2.7 becomes
            // -2.
            if((e.flags & Effect.SubEffectFlags.SEF_OFFSETISFLOAT) > 0)
            {
                Write(e.offset.x);
                Write(e.offset.y);
                Write(e.offset.z);
            }
            else
            {
                Write((int)e.offset.x);
                Write((int)e.offset.y);
                Write((int)e.offset.z);
            }
            Write(e.lensFlareID);
            Write(e.attenuation);
            Write(e.halfSpeed);
            Write(e.timeOffset);
        }

        void Write(EffectPropagation e)
        {
            Write(e.effectId);
            Write(e.min);
            Write(e.max);
            Write(e.delayMin);
            Write(e.delayMax);
            Write(e.length);
            Write(e.delay);
            Write(e.steps);
            Write(e.timeOffset);
        }

        /// <summary>
        /// Builds a '|'-joined list of the names in EffectFlags.Flags whose value shares any bit
        /// with flags. For matches A and B the builder holds "A|B|", and the trailing bar is cut to
        /// give "A|B". With no match it writes "0". Bits covered by no definition are not written.
        /// </summary>
        void Write(Effect.Flags flags)
        {
            StringBuilder sb = new StringBuilder();

            foreach (FlagDef<Effect.Flags> f in EffectFlags.Flags)
            {
                if ((flags & f.value) > 0)
                {
                    sb.Append(f.name);
                    sb.Append('|');
                }
            }

            if (sb.Length == 0)
            {
                sb.Append("0");
            }
            else
            {
                sb.Length -= 1;
            }
            Write(sb.ToString());
        }

        /// <summary>
        /// Uses the same scheme as the Effect.Flags overload, taking its names from the
        /// SubEffectFlags.Flags definitions.
        /// </summary>
        void Write(Effect.SubEffectFlags flags)
        {
            StringBuilder sb = new StringBuilder();

            foreach (FlagDef<Effect.SubEffectFlags> f in SubEffectFlags.Flags)
            {
                if ((flags & f.value) > 0)
                {
                    sb.Append(f.name);
                    sb.Append('|');
                }
            }

            if (sb.Length == 0)
            {
                sb.Append("0");
            }
            else
            {
                sb.Length -= 1;
            }
            Write(sb.ToString());
        }

        /// <summary>
        /// Uses the same scheme again, with the SubEffect3DFlags.Flags table, for the 3D flags of
        /// each element.
        /// </summary>
        void Write(Effect.ThreeDeeFlags flags)
        {
            StringBuilder sb = new StringBuilder();

            foreach (FlagDef<Effect.ThreeDeeFlags> f in SubEffect3DFlags.Flags)
            {
                if ((flags & f.value) > 0)
                {
                    sb.Append(f.name);
                    sb.Append('|');
                }
            }

            if (sb.Length == 0)
            {
                sb.Append("0");
            }
            else
            {
                sb.Length -= 1;
            }
            Write(sb.ToString());
        }
    }
}
