/*
 * Serializes a DummyList as text: optional initialText, a fixed header of comment lines, then the
 * dummies grouped by groupType. Each group starts with a line holding its type and member count,
 * followed by one line per dummy. Values go through Write overloads inherited from the TextWriter
 * base, which use the stream field set at the start of the public Write. A dummy's states and
 * their parts are written on the dummy's own line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GALRALIX.X2Core.Text;
using System.IO;

namespace GALRALIX.X3E.EffectEditor
{
    class DummyWriter : GALRALIX.X2Core.Text.TextWriter
    {
        public string initialText;

        public void Write(Stream stream, DummyList dummies)
        {
            this.stream = new StreamWriter(stream, Encoding.Default);
            if (!string.IsNullOrEmpty(initialText))
            {
                this.stream.WriteLine(initialText);
                WriteLine();
            }

            this.stream.WriteLine("// Dummy bodies to be substituted.");
            this.stream.WriteLine("// Format:");
            this.stream.WriteLine("// body type;max num states;max num parts;num bodies;");
            this.stream.WriteLine("// body id/name;body flags;[num states;[type;cut id/name;]][num parts;[body id/name;flags;]]");
            WriteLine();

            var groups = GetGroups(dummies);

            foreach (var g in groups)
            {
                // g[0] is safe here because GetGroups creates a list only when it adds a dummy to
                // it, so no group is empty.
                Write(g[0].groupType);
                Write(g.Count);
                WriteLine();

                g.ForEach(d => Write(d));

                WriteLine();
            }
        }

        IEnumerable<List<SubstituteDummy>> GetGroups(DummyList dummies)
        {
            Dictionary<string, List<SubstituteDummy>> groups = new Dictionary<string, List<SubstituteDummy>>();

            List<SubstituteDummy> group;
            foreach (SubstituteDummy dummy in dummies)
            {
                if (!groups.TryGetValue(dummy.groupType, out group))
                {
                    group = new List<SubstituteDummy>();
                    groups.Add(dummy.groupType, group);
                }
                group.Add(dummy);
            }

            return groups.Values;
        }

        void Write(SubstituteDummy dummy)
        {
            Write(dummy.bodyID);
            Write(dummy.flags);

            Write(dummy.states.Count);
            dummy.states.ForEach(s => Write(s));
            WriteLine();
        }

        void Write(SubstituteDummy.State s)
        {
            Write(s.id);
            Write(s.bodyID);

            // A state with no parts writes only its id and body, with no zero count, which matches
            // the optional part list shown in the header.
            if (s.Count > 0)
            {
                Write(s.Count);
                s.ForEach(p => Write(p));
            }
        }

        void Write(SubstituteDummy.Part p)
        {
            Write(p.bodyID);
            Write(p.flags);
        }
    }
}
