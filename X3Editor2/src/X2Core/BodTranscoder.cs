using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using GALRALIX.Data;
using GALRALIX.X2Core.Text;
using TextWriter = System.IO.TextWriter;

namespace GALRALIX.X2Core
{
	/// <summary>
	/// Walks the BOD grammar once for both directions: compiling reads BOD tokens and writes the big-endian
	/// BOB/CUT binary, decompiling reads the binary and writes BOD text. Floats are 16.16 fixed point,
	/// strings zero-terminated ASCII, counts 32-bit, each section closes with its end tag ("/" + first 3 chars).
	/// Body: BOB1 [INFO text] version [MATn count materials] BODY count (size flags POIN count (x y z) PART count
	///   (flags count (material p1 p2 p3 smoothing u1 v1 u2 v2 u3 v3))) /BOB.
	/// Scene: CUT1 [INFO text] version count (PATH id body cockpit parent flags [NAME text] 0 count [STAT frames]) /CUT;
	///   the body is a number before version 6. The X3 dialect starts with the version line "VER: n;", X2 has version 0.
	/// </summary>
	internal class BodTranscoder
	{
		public class BodException : ApplicationException
		{
			public readonly int line, column;

			public BodException(string msg, int line, int column) : base(msg)
			{
				this.line = line;
				this.column = column;
			}
		}

		/// <summary>
		/// MAT ends in a zero byte so a kind digit can be ORed into its low byte: MAT | '5' is the
		/// tag MAT5.
		/// </summary>
		static readonly int BOB = FourCC.Create("BOB1"), CUT = FourCC.Create("CUT1"), INFO = FourCC.Create("INFO"),
			BODY = FourCC.Create("BODY"), POIN = FourCC.Create("POIN"), PART = FourCC.Create("PART"),
			PATH = FourCC.Create("PATH"), NAME = FourCC.Create("NAME"), STAT = FourCC.Create("STAT"),
			CONS = FourCC.Create("CONS"), MAT = FourCC.Create("MAT\0");

		// frame flags the viewer's loader knows (Scene.FrameFlags without "four" and "bezierPosition")
		const int FRAME_FLAG_MASK = 0x6FFFB;
		/// <summary>
		/// When the second field of a MATERIAL6 entry equals this value, a technique, shader and
		/// parameter list follow instead of the MAT6_SMALL fields.
		/// </summary>
		const int MAT6_BIG = 0x2000000;

		// material fields: h short, i int, x int written in hex, f 16.16 fixed, s string
		const string MAT1 = "hhhhhhhhhhh", MAT3 = MAT1 + "ihhhhhhhshsh", MAT5 = "hshhhhhhhhh" + "ihhhhhhhshsh" + "sh",
			MAT6_SMALL = "shhhhhhhhh" + "ihhhhhhhshsh" + "shshsh";

		/// <summary>
		/// Set only by the compiling constructor; every shared step branches on it.
		/// </summary>
		readonly bool m_compile;
		bool m_x3;
		readonly Tokenizer m_tok;
		readonly MemoryStream m_bin;
		readonly Stream m_in;
		readonly TextWriter m_text;
		/// <summary>
		/// Bytes read ahead by PeekInt; ReadByte takes these before reading the stream again.
		/// </summary>
		readonly Queue<int> m_peeked = new Queue<int>();
		long m_offset;
		/// <summary>
		/// Last consumed token, used to place an error when the input has run out.
		/// </summary>
		BodToken m_last;

		/// <summary>Points of all bodies, for Scan.</summary>
		public readonly List<int[]> points = new List<int[]>();

		public BodTranscoder(Tokenizer bod, MemoryStream bob, bool x3)
		{
			m_compile = true;
			m_tok = bod;
			m_bin = bob;
			m_x3 = x3;
		}

		public BodTranscoder(Stream bob, TextWriter bod)
		{
			m_in = bob;
			m_text = bod;
		}

		public void Run()
		{
			int version = 0;
			bool scene;
			if (m_compile)
			{
				if (m_x3)
				{
					Key("VER", true);
					version = Parse('i');
					Expect(";");
				}
				else if (IsValue("VER"))
					throw Fail(T, "'VER' is not part of the X2 dialect.");
				// A scene starts with its first "P" key; anything else is read as a body.
				scene = IsValue("P");
				// Compiling writes no INFO section, so the version follows the tag directly.
				WriteInt(scene ? CUT : BOB);
				WriteInt(version);
			}
			else
			{
				int tag = ReadInt();
				if (tag != BOB && tag != CUT)
					throw Fail(T, "Invalid header: expected BOB1 or CUT1 but found {0}.", FourCC.Parse(tag));
				scene = tag == CUT;
				if (PeekTag(INFO))
				{
					Tag(INFO);
					// The INFO text becomes one "//" line per text line, with the CR of a CRLF
					// removed.
					foreach (var line in ReadString().Split('\n'))
						m_text.WriteLine("// " + line.TrimEnd('\r'));
					Tag(EndTag(INFO));
				}
				version = ReadInt();
				// Version 0 writes no VER line, so such output is X2 dialect text.
				if (version != 0)
					m_text.WriteLine("VER: {0};", version);
			}
			if (scene)
				Scene(version);
			else
				Body();
			Tag(EndTag(scene ? CUT : BOB));
			// Every token must be consumed once the end tag has been written.
			if (m_compile && !T.isEmpty)
				throw Fail(T, "End of file expected.");
		}

		#region Grammar

		void Scene(int version)
		{
			int c = Count(), n = 0;
			for (; m_compile ? !T.isEmpty : n < c; n++)
			{
				Tag(PATH);
				Key("P", false);
				Val('i');
				Key("B", false);
				// The body reference is an integer before version 6 and a string from version 6
				// on.
				if (version < 6)
					Val('i');
				else
					Str();
				if (m_compile)
					CompileObjectInfo();
				else
					DecompileObjectInfo();

				// note tracks are not supported, as in the viewer
				if (m_compile)
					WriteInt(0);
				else if (ReadInt() != 0)
					throw Fail(T, "Note tracks are not supported.");

				int fc = Count(), fn = 0;
				// When compiling, frames continue while the next token is "{".
				for (; m_compile ? IsPunct("{") : fn < fc; fn++)
				{
					// The STAT tag and its end tag appear only when the path has at least one
					// frame.
					if (fn == 0)
						Tag(STAT);
					Punct("{");
					var at = T;
					int flags = Val('x');
					if ((flags & ~FRAME_FLAG_MASK) != 0)
						throw Fail(at, "Unsupported frame flags 0x{0:X}.", flags);
					// The frame flags choose which fields follow, through FrameFields.
					Fields(FrameFields(flags));
					Punct("}");
					Nl(null);
				}
				if (fn > 0)
					Tag(EndTag(STAT));
				EndCount(fc, fn);
				Tag(EndTag(PATH));
			}
			EndCount(c, n);
		}

		// text: C cockpit; F parent; N name; and flag letters in any order; binary: cockpit, parent, flags, [NAME]
		void CompileObjectInfo()
		{
			int cockpit = 0, parent = 0, flags = 0;
			string name = null;
			// Object info ends at the first frame, the next path or the end of the input.
			while (!T.isEmpty && !IsPunct("{") && !IsValue("P"))
			{
				var at = T;
				string x = Word();
				if (x == "C")
					cockpit = Int();
				else if (x == "F")
					parent = Int();
				else if (x == "N")
					name = TextString();
				else
				{
					// Length must be 1 because IndexOf also finds substrings such as "cd". The
					// letters map to bits as c 0x01, d 0x02, l 0x0A, b 0x40, and j and u both
					// 0x80, so "c l" gives 0x0B.
					int i = "cdlbju".IndexOf(x);
					if (x.Length != 1 || i < 0)
						throw Fail(at, "Unknown object flag '{0}'.", x);
					if (IsPunct(";"))
						throw Fail(T, "Flag must not be followed by ';'.");
					flags |= new[] { 0x01, 0x02, 0x0A, 0x40, 0x80, 0x80 }[i];
				}
			}
			WriteInt(cockpit);
			WriteInt(parent);
			WriteInt(flags);
			if (name != null)
			{
				Tag(NAME);
				WriteString(name);
				Tag(EndTag(NAME));
			}
		}

		void DecompileObjectInfo()
		{
			int cockpit = ReadInt(), parent = ReadInt(), flags = ReadInt();
			// Zero cockpit and parent are left out, because compiling defaults both to 0.
			if (cockpit != 0)
				m_text.Write("C {0}; ", cockpit);
			if (parent != 0)
				m_text.Write("F {0}; ", parent);
			if (PeekTag(NAME))
			{
				Tag(NAME);
				m_text.Write("N {0}; ", ReadString());
				Tag(EndTag(NAME));
			}
			if (PeekTag(CONS) || PeekTag(BOB))
				throw Fail(T, "Constants and embedded bodies are not supported.");
			int rest = flags;
			// The l bits are tested first so that 0x0A prints "l" rather than "d" with 0x08 left
			// over; 0x80 always prints as "j".
			if ((rest & 0x0A) == 0x0A)
				Flag(ref rest, 0x0A, 'l');
			Flag(ref rest, 0x01, 'c');
			Flag(ref rest, 0x02, 'd');
			Flag(ref rest, 0x40, 'b');
			Flag(ref rest, 0x80, 'j');
			// Any remaining bit, for example 0x08 on its own, has no letter and fails.
			if (rest != 0)
				throw Fail(T, "Object flags 0x{0:X} have no BOD letter.", flags);
			Nl(null);
		}

		void Flag(ref int flags, int bits, char letter)
		{
			// A letter is written only when all of its bits are set, and those bits are then
			// cleared from the remainder.
			if ((flags & bits) == bits)
			{
				m_text.Write(letter + " ");
				flags &= ~bits;
			}
		}

		/// <summary>
		/// Builds the field spec for a frame from its flags. For flags 0x02: position "iii",
		/// rotation "ffff", then duration and index "ii", giving "iiiffffii".
		/// </summary>
		static string FrameFields(int flags)
		{
			var sb = new StringBuilder();
			if ((flags & 0x10) == 0) // !samePosition
				sb.Append((flags & 0x4000) != 0 ? "iiifffff" : "iii");
			if ((flags & 0x02) != 0 && (flags & 0x20) == 0) // rotation, !sameRotation
				sb.Append((flags & 0x8000) != 0 ? "fffffffff" : "ffff");
			if ((flags & 0x08) != 0) // targetPosition
			{
				if ((flags & 0x40) == 0)
					sb.Append("iii");
				if ((flags & 0x20) == 0)
					sb.Append("f");
				if ((flags & 0x20000) != 0)
					sb.Append("fffff");
			}
			if ((flags & 0x800) != 0 && (flags & 0x1000) == 0) // fov
				sb.Append("f");
			if ((flags & 0x200) != 0 && (flags & 0x400) == 0) // color
				sb.Append("fff");
			return sb.Append("ii").ToString(); // duration, index
		}

		// [MATERIALn: ...;]* then bodies: size; flags; points; -1; -1; -1; parts (faces; -99; flags;); -99;
		void Body()
		{
			int kind = 0, c = 0, n = 0;
			// Materials are recognized by a token starting with "MATERIAL", or by a tag whose top
			// three bytes equal MAT.
			if (m_compile ? !T.isEmpty && T.text.StartsWith("MATERIAL") : (PeekInt() & ~0xFF) == MAT)
			{
				if (m_compile)
					int.TryParse(T.text.Substring(8), out kind);
				else
					kind = PeekInt() - MAT - '0';
				if (Array.IndexOf(new[] { 1, 3, 5, 6 }, kind) < 0)
					throw Fail(T, "Unknown material type {0}.", kind);
				Tag(MAT | '0' + kind);
				c = Count();
				for (; m_compile ? IsValue("MATERIAL" + kind) : n < c; n++)
				{
					Key("MATERIAL" + kind, true);
					Material(kind);
					Nl(null);
				}
				// Compilation stopped at a MATERIAL of a different kind.
				if (!T.isEmpty && T.text.StartsWith("MATERIAL"))
					throw Fail(T, "All materials must be of one type (MATERIAL{0}).", kind);
				EndCount(c, n);
				Tag(EndTag(MAT | '0' + kind));
			}

			Tag(BODY);
			int bc = Count(), bn = 0;
			for (; m_compile ? !T.isEmpty : bn < bc; bn++)
			{
				Val('i');
				Val('x');
				Nl("body size, flags");
				Tag(POIN);
				int pc = Count(), pn = 0;
				// Points end at three -1 values; they lie at offsets 0, 2 and 4 because each value
				// is followed by a ';' token.
				for (; m_compile ? !(IsMark(-1) && Ahead(2, -1) && Ahead(4, -1)) : pn < pc; pn++)
				{
					points.Add(new[] { Val('i'), Val('i'), Val('i') });
					Nl(null);
				}
				EndCount(pc, pn);
				Tag(EndTag(POIN));
				// The -1 and -99 markers exist only in the text; the binary carries counts
				// instead.
				Mark(-1, -1, -1);
				Nl("end of points");

				Tag(PART);
				int qc = Count(), qn = 0;
				for (; m_compile ? !IsMark(-99) : qn < qc; qn++)
				{
					int flags = Count(); // compile: place of the flags, written after the faces
					int fc = Count(), fn = 0;
					for (; m_compile ? !IsMark(-99) : fn < fc; fn++)
					{
						// Material index, followed by three point indices; compiling rejects any
						// index outside this body's points.
						Val('i');
						for (int i = 0; i < 3; i++)
						{
							var at = T;
							int p = Val('i');
							if (m_compile && (p < 0 || p >= pn))
								throw Fail(at, "Point {0} is not defined.", p);
						}
						// Smoothing, then three u/v pairs.
						Fields("iffffff");
						Nl(null);
					}
					EndCount(fc, fn);
					Mark(-99);
					if (m_compile)
					{
						// Writes the flags into the slot reserved before the faces.
						Patch(flags, Parse('x'));
						Expect(";");
					}
					else
						m_text.Write("0x{0:X}; ", flags);
					Nl("end of part, flags");
				}
				EndCount(qc, qn);
				Tag(EndTag(PART));
				Mark(-99);
				Nl("end of body");
			}
			EndCount(bc, bn);
			Tag(EndTag(BODY));
		}

		void Material(int kind)
		{
			string spec = kind == 1 ? MAT1 : kind == 3 ? MAT3 : kind == 5 ? MAT5 : MAT6_SMALL;
			if (kind == 6)
			{
				// Kind 6 first handles a short and a flags value; MAT6_SMALL describes the fields
				// after these two.
				Val('h');
				if (Val('x') == MAT6_BIG)
				{
					Val('h'); // technique
					Str(); // shader
					for (int i = 0, count = Val('h'); i < count; i++)
					{
						Str();
						var at = T;
						int type = Val('h');
						if (type > 5 && type != 8)
							throw Fail(at, "Unknown material value type {0}.", type);
						// Type 8 is one string, types 0 and 1 are one int, and types 2 to 5 are
						// type-1 floats (4 gives "fff"); types 6, 7 and any above 8 fail.
						Fields(type == 8 ? "s" : type < 2 ? "i" : new string('f', type - 1));
					}
					return;
				}
			}
			Fields(spec);
		}

		#endregion

		#region Both directions

		void Fields(string spec)
		{
			foreach (char k in spec)
			{
				if (k == 's')
					Str();
				else
					Val(k);
			}
		}

		int Val(char kind)
		{
			int v;
			if (m_compile)
			{
				v = Parse(kind);
				Expect(";");
				if (kind == 'h')
				{
					m_bin.WriteByte((byte)(v >> 8));
					m_bin.WriteByte((byte)v);
				}
				else
					WriteInt(v);
			}
			else
			{
				v = kind == 'h' ? (short)(ReadByte() << 8 | ReadByte()) : ReadInt();
				string s = kind == 'f' ? (v / 65536.0).ToString("0.000000", CultureInfo.InvariantCulture) :
					kind == 'x' ? "0x" + v.ToString("X") : v.ToString(CultureInfo.InvariantCulture);
				m_text.Write(s + "; ");
			}
			return v;
		}

		void Str()
		{
			if (m_compile)
				WriteString(TextString());
			else
				m_text.Write(ReadString() + "; ");
		}

		void Tag(int tag)
		{
			if (m_compile)
				WriteInt(tag);
			else
			{
				int found = ReadInt();
				if (found != tag)
					throw Fail(T, "Invalid header: expected {0} but found {1}.", FourCC.Parse(tag), FourCC.Parse(found));
			}
		}

		static int EndTag(int tag)
		{
			// Moves the characters one byte to the right and puts '/' first: "BODY" becomes
			// "/BOD".
			return (int)((uint)tag >> 8) | 0x2F000000;
		}

		// compile: reserves a count and returns its place; decompile: reads the count
		int Count()
		{
			if (!m_compile)
				return ReadInt();
			int at = (int)m_bin.Position;
			WriteInt(0);
			return at;
		}

		void EndCount(int at, int count)
		{
			if (m_compile)
				Patch(at, count);
		}

		// text-only markers: keywords, braces, terminating values, line ends
		void Key(string word, bool colon)
		{
			if (m_compile)
			{
				if (!IsValue(word))
					throw Fail(T, "'{0}' expected.", word);
				Advance();
				if (colon)
					Expect(":");
			}
			else
				m_text.Write(colon ? word + ": " : word + " ");
		}

		void Punct(string p)
		{
			if (m_compile)
				Expect(p);
			else
				m_text.Write(p + " ");
		}

		void Mark(params int[] values)
		{
			foreach (int v in values)
			{
				if (m_compile)
				{
					if (!IsMark(v))
						throw Fail(T, "'{0}' expected.", v);
					Advance();
					Expect(";");
				}
				else
					m_text.Write("{0}; ", v);
			}
		}

		void Nl(string comment)
		{
			if (m_compile)
				return;
			if (comment != null)
				m_text.Write("// " + comment);
			m_text.WriteLine();
		}

		BodException Fail(BodToken at, string format, params object[] args)
		{
			string msg = string.Format(format, args);
			if (!m_compile)
				return new BodException(string.Format("Offset 0x{0:X}: {1}", m_offset, msg), 0, 0);
			// An empty token means the input ran out, so the error points at the last consumed
			// token.
			if (at.isEmpty)
				at = m_last;
			return new BodException(msg, at.coords.Y, at.coords.X);
		}

		#endregion

		#region Text side

		BodToken T { get { return m_compile ? m_tok.tok : BodToken.Empty; } }

		void Advance()
		{
			m_last = T;
			m_tok.Advance();
		}

		bool IsValue(string text)
		{
			// Token types ordered below ident are punctuation; ident and above are values.
			return !T.isEmpty && T.type >= BodTokenType.ident && T.text == text;
		}

		bool IsPunct(string p)
		{
			return !T.isEmpty && T.type < BodTokenType.ident && T.text == p;
		}

		bool IsMark(int v)
		{
			int x;
			return !T.isEmpty && T.type >= BodTokenType.ident && Conversion.TryParseInt(T.text, out x) && x == v;
		}

		// is the token k places ahead the value v?
		bool Ahead(int k, int v)
		{
			// Moves the tokenizer ahead k tokens and back again, so the current token stays the
			// same.
			m_tok.Advance(k);
			bool result = IsMark(v);
			m_tok.Advance(-k);
			return result;
		}

		void Expect(string p)
		{
			if (!IsPunct(p))
				throw Fail(T, "'{0}' expected.", p);
			Advance();
		}

		string Word()
		{
			if (T.isEmpty || T.type < BodTokenType.ident)
				throw Fail(T, T.isEmpty ? "Unexpected end of file." : "Value expected instead of '{0}'.", T.text);
			string s = T.text;
			Advance();
			return s;
		}

		int Parse(char kind)
		{
			var at = T;
			string s = Word();
			int v;
			if (kind == 'f')
			{
				double d;
				// The range keeps d * 65536 within an int: 1.5 becomes 98304.
				if (!double.TryParse(s, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out d) || d < -32768 || d >= 32768)
					throw Fail(at, "Number expected instead of '{0}'.", s);
				return (int)Math.Round(d * 65536);
			}
			if (!Conversion.TryParseInt(s, out v))
				throw Fail(at, "Integer expected instead of '{0}'.", s);
			// 'h' values are written as 2 bytes and must fit a short.
			if (kind == 'h' && (v < short.MinValue || v > short.MaxValue))
				throw Fail(at, "Value {0} is out of range.", v);
			return v;
		}

		int Int()
		{
			int v = Parse('i');
			Expect(";");
			return v;
		}

		// words up to ';', joined by single spaces (as the viewer's scene loader reads them)
		string TextString()
		{
			var sb = new StringBuilder();
			// Words up to ';' are joined by single spaces; the ';' itself is consumed after the
			// loop.
			while (!IsPunct(";"))
			{
				if (sb.Length > 0)
					sb.Append(' ');
				if (T.isEmpty)
					throw Fail(T, "Unexpected end of file.");
				sb.Append(T.text);
				Advance();
			}
			Advance();
			return sb.ToString();
		}

		#endregion

		#region Binary side

		void WriteInt(int v)
		{
			// Big-endian: the high byte comes first.
			for (int shift = 24; shift >= 0; shift -= 8)
				m_bin.WriteByte((byte)(v >> shift));
		}

		void Patch(int at, int v)
		{
			// Writes over an earlier placeholder, then returns to the end so writing continues
			// there.
			long end = m_bin.Position;
			m_bin.Position = at;
			WriteInt(v);
			m_bin.Position = end;
		}

		void WriteString(string s)
		{
			foreach (char ch in s)
				m_bin.WriteByte(ch < 256 ? (byte)ch : (byte)'?');
			m_bin.WriteByte(0);
		}

		int ReadByte()
		{
			// Queued peeked bytes are consumed before new stream bytes, which keeps the order of
			// reads.
			int b = m_peeked.Count > 0 ? m_peeked.Dequeue() : m_in.ReadByte();
			if (b < 0)
				throw Fail(T, "Not enough data in input stream.");
			m_offset++;
			return b;
		}

		int ReadInt()
		{
			int v = 0;
			for (int i = 0; i < 4; i++)
				v = v << 8 | ReadByte();
			return v;
		}

		// the input may be a stream that can't seek: peeked bytes wait in a queue
		int PeekInt()
		{
			// Tops the queue up to four bytes; a short stream gives 0, and the bytes already read
			// stay queued.
			while (m_peeked.Count < 4)
			{
				int b = m_in.ReadByte();
				if (b < 0)
					return 0;
				m_peeked.Enqueue(b);
			}
			int v = 0;
			foreach (int b in m_peeked)
				v = v << 8 | b;
			return v;
		}

		bool PeekTag(int tag)
		{
			return PeekInt() == tag;
		}

		string ReadString()
		{
			var sb = new StringBuilder();
			// Each byte becomes one char until a zero byte.
			for (int b; (b = ReadByte()) != 0; )
				sb.Append((char)b);
			return sb.ToString();
		}

		#endregion
	}
}
