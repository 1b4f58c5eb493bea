/*
 * Copies source into destination through a 1 MiB buffer, rewinding source first when it can seek,
 * until Read returns 0.
 */
using System.IO;

namespace GALRALIX.IO
{
	static class StreamUtils
	{
		public static void Copy(Stream destination, Stream source)
		{
			const int BufSize = 1 * 1024 * 1024;
			var buf = new byte[BufSize];
			if(source.CanSeek)
				source.Position = 0;

			int ret;
			do
			{
				ret = source.Read(buf, 0, buf.Length);
				destination.Write(buf, 0, ret);
			} while(ret > 0);
		}
	}
}
