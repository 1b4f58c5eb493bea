/*
 * Reads big-endian binary sections tagged by four-character codes. Stream wraps a System.IO.Stream
 * and decodes ints, shorts, 16.16 fixed-point floats and zero-terminated ASCII strings, throwing
 * ReadException with the current offset on short input. The outer helpers check a section's
 * opening and closing tags, and LoadStringSection reads one string between a tag and its end tag.
 */
using System;
using System.IO;
using System.Text;

using GALRALIX.Data;

namespace GALRALIX.X3E.ThreeDeeViewer.Graphics
{
	internal class BinaryLoader
	{
		public static readonly int BOB_HEADER = FourCC.Create("BOB1");
		public static readonly int CUT_HEADER = FourCC.Create("CUT1");
		protected static readonly int INFO_HEADER = FourCC.Create("INFO");

		/// <summary>
		/// For a tag whose first byte is below 0x80 the shift leaves the top byte zero, so the OR
		/// only fills that byte.
		/// </summary>
		protected static int EndTag(int tag)
		{
			return tag >> 8 | 788529152; // "/" becomes the first byte, e.g. "INFO" ends with "/INF".
		}

		protected static void CheckHeader(Stream s, int header)
		{
			int readHeader = s.ReadInt();
			if (readHeader != header)
			{
				throw new ReadException(s, "Invalid header: expected {0} but found {1}.",
						FourCC.Parse(header), FourCC.Parse(readHeader));
			}
		}

		/// <summary>
		/// The order is fixed: the tag, then the zero-terminated string, then the end tag from
		/// EndTag; a mismatch at either tag throws.
		/// </summary>
		protected static string LoadStringSection(Stream s, int header)
		{
			CheckHeader(s, header);
			string info = s.ReadString();
			CheckHeader(s, EndTag(header));
			return info;
		}

		public class ReadException : System.ApplicationException
		{
			private string m_msg;

			public override string Message
			{
				get { return m_msg; }
			}

			public ReadException(Stream s, string format, params object[] args)
			{
				// The offset is the stream position when the exception is built, that is, after
				// the bytes already consumed.
				m_msg = string.Format(
					"Offset 0x{0:X}: {1}", s.Position,
					string.Format(format, args)
				);
			}
		}

		public class Stream
		{
			private System.IO.Stream m_stream;
			byte[] buffer = new byte[BUFFER_SIZE];
			const int BUFFER_SIZE = 255;
			const double FLOAT_MULTIPLIER = 1.0 / 0x10000;

			public Stream(System.IO.Stream stream)
			{
				m_stream = stream;
			}

			public long Position
			{
				get { return m_stream.Position; }
				set { m_stream.Position = value; }
			}

			public int ReadInt()
			{
				if (m_stream.Read(buffer, 0, 4) != 4)
				{
					throw new ReadException(this, "Not enough data in input stream.");
				}
				// Big-endian, so the bytes 00 00 01 02 give 258.
				return
						(int)buffer[0] << 24 |
						(int)buffer[1] << 16 |
						(int)buffer[2] << 8 |
						(int)buffer[3];
			}

			/// <summary>
			/// Rewinds by 4 to leave the position unchanged, which needs a seekable stream.
			/// </summary>
			public int PeekInt()
			{
				int val = ReadInt();
				m_stream.Position -= 4;
				return val;
			}

			public float ReadFloat()
			{
				int i = ReadInt();
				// 16.16 fixed point: 0x00018000 (98304) divided by 65536 gives 1.5.
				return (float)(i * FLOAT_MULTIPLIER);
			}

			public short ReadShort()
			{
				if (m_stream.Read(buffer, 0, 2) != 2)
				{
					throw new ReadException(this, "Not enough data in input stream.");
				}
				return (short)((short)buffer[0] << 8 | (short)buffer[1]);
			}

			/// <summary>
			/// Reads up to 255 bytes at a time and scans each batch for the first zero, reading
			/// another batch only when a whole batch had none. The final seek drops the bytes read
			/// ahead and lands just past the terminator, so "abc\0" leaves the position at start +
			/// 4. This needs a seekable stream.
			/// </summary>
			public string ReadString()
			{
				StringBuilder builder = new StringBuilder(BUFFER_SIZE);
				long start = m_stream.Position;
				int i, read;
				int overall_read = 0;

				// read by batches
				do
				{
					read = m_stream.Read(buffer, 0, BUFFER_SIZE);
					for (i = 0; i < read && buffer[i] != 0; i++) ;
					if (i > 0)
					{
						string str = Encoding.ASCII.GetString(buffer, 0, i);
						builder.Append(str);
					}
					overall_read += i;
				} while (i == BUFFER_SIZE);

				m_stream.Seek(start + overall_read + 1, SeekOrigin.Begin);

				return builder.ToString();
			}
		}
	}
}
