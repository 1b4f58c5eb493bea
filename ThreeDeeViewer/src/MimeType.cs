using System.IO;
using System.Text;

namespace GALRALIX.X3E.ThreeDeeViewer
{
	enum MimeType
	{
		unknown,
		binaryScene, // CUT1
		textSene,    // text scene: "VER: n;"
		binaryModel, // BOB1
		textModel,   // text body
	}

	// Scene node flag: the node is a scene of its own, loaded by name.
	enum NodeFlags
	{
		multipart = 0x80,
	}

	static class MimeTypeProbe
	{
		/// <summary>
		/// Tells the kind of a file from its start; the stream position is left where it was.
		/// </summary>
		public static MimeType GetMimeType(Stream file)
		{
			// The start position is kept so the finally block can restore it; callers hand the
			// same stream to a loader right after probing.
			long start = file.Position;
			try
			{
				byte[] head = new byte[4];
				// Read may return fewer than 4 bytes, and only those bytes form the tag, so a
				// short file never matches a binary tag.
				string tag = Encoding.ASCII.GetString(head, 0, file.Read(head, 0, 4));
				if (tag == "CUT1")
				{
					return MimeType.binaryScene;
				}
				if (tag == "BOB1")
				{
					return MimeType.binaryModel;
				}

				// text: skip blanks and comment lines ('/' up to the end of the line)
				file.Position = start;
				int c;
				while ((c = file.ReadByte()) != -1)
				{
					if (c == '/')
					{
						// A comment runs up to its newline. The outer loop then reads past that
						// newline, which counts as a blank.
						while (c != -1 && c != '\n')
							c = file.ReadByte();
					}
					else if (!char.IsWhiteSpace((char)c))
					{
						break;
					}
				}
				if (c == -1)
				{
					return MimeType.unknown;
				}
				// The first non-blank byte was already consumed, so it is put back in front of the
				// next two to make up the three-letter "VER" test.
				head[0] = (byte)c;
				tag = Encoding.ASCII.GetString(head, 0, 1 + file.Read(head, 1, 2));
				// Any other non-blank start is taken as a text model.
				return (tag == "VER" ? MimeType.textSene : MimeType.textModel);
			}
			finally
			{
				file.Position = start;
			}
		}
	}
}
