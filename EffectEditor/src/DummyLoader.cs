/*
 * Reads dummy definitions from a tokenized text stream or an X2FD file into a DummyList. The text
 * is a series of blocks, each a group type and a count followed by that many dummies. Each dummy
 * is a body ID, flags ended by a semicolon, and a state count. Each state is an ID and a body,
 * optionally followed on the same line by a part count and that many body/flags parts. Once a
 * dummy is read, the rest of its last line is skipped.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

using GALRALIX.X2Core.Text;
using GALRALIX.X2Core.X2FD;
using GALRALIX.Text;

using Point = System.Drawing.Point;

namespace GALRALIX.X3E.EffectEditor
{
    // used for loading only
    internal class DummyLoader : LoaderBase
    {
        private const Tokenizer.ParseFlags
            FLAGS = Tokenizer.ParseFlags.Default |
            Tokenizer.ParseFlags.ParseComments;

        public DummyList Load(Stream stream)
        {
            // Text is decoded with the system's default ANSI code page.
            this.stream = new Tokenizer(FLAGS);
            this.stream.Open(
                stream,
                Encoding.Default
            );
            return Load();
        }

        public DummyList Load(string fileName)
        {
            stream = new Tokenizer(FLAGS);
            // The X2FD file stays open only while Load runs and is disposed when it returns.
            using (GALRALIX.X2Core.X2FD.File file =
                GALRALIX.X2Core.X2FD.File.Open(fileName))
            {
                stream.Open(file, Encoding.Default);
                return Load();
            }
        }

        private DummyList Load()
        {
            DummyList list = new DummyList();

            while (!eof)
            {
                SkipComments();
                if (eof)
                    break;
                // LoadBlock is an iterator, so its tokens are consumed while AddRange enumerates
                // it, in file order.
                list.AddRange(LoadBlock());
            }

            return list;
        }

        private IEnumerable<SubstituteDummy> LoadBlock()
        {
            string blockType = LoadIdent("Group type");
            int count = LoadIntVal("Group size");

            for (int i = 0; i < count; i++)
            {
                yield return LoadDummy(blockType);
            }
        }

        private SubstituteDummy LoadDummy(string type)
        {
            SubstituteDummy d = new SubstituteDummy();
            // for now
            d.groupType = type;

            d.bodyID = LoadIdent("bodyID");
            d.flags = LoadTillSemicolon("flags");

            // baseline holds the line (Y) of the current token and marks which tokens sit on the
            // state's line.
            int baseline = tok.coords.Y, numStates;
            for (numStates = LoadIntVal("numStates"); numStates > 0; numStates--)
            {
                SubstituteDummy.State s = new SubstituteDummy.State();
                d.states.Add(s);

                s.id = LoadIdent("stateID");
                baseline = tok.coords.Y;
                s.bodyID = LoadIdent("body");

                // UGLY!
                int numParts = 0;
                // The part count is read only when the token after the body is an integer on the
                // same line; otherwise the state has zero parts. The parsed number is discarded,
                // and LoadIntVal reads and consumes the same token.
                if (!eof)
                {
                    if (tok.coords.Y == baseline &&
                        tok.type == BodTokenType.Integer)
                        if(Conversion.TryParseInt(tok.text, out numParts))
                            numParts = LoadIntVal("numParts");
                }

                for (int i = 0; i < numParts; i++)
                {
                    SubstituteDummy.Part p = new SubstituteDummy.Part();
                    p.bodyID = LoadIdent("body");
                    p.flags = LoadTillSemicolon("flags");

                    s.Add(p);
                }
            }

            // go to next line
            while (!eof)
            {
                if (tok.coords.Y == baseline)
                    stream.Advance();
                else
                    break;
            }

            return d;
        }
    }
}
