/*
 * Writes an Object tree back to text with code page 1250 in tree order, passing each value's token
 * flag. It puts a line break after each top-level child, then sets the stream length to its
 * position.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using GALRALIX.Text;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TDebugger
{
	internal class FileWriter : IDisposable
	{
		#region Variable(s)

		GALRALIX.X2Core.Text.TextWriter	writer = new GALRALIX.X2Core.Text.TextWriter();

		#endregion

		#region Method(s)

		public void Write(Stream stream, Object o, string comment)
		{
			writer.stream = new StreamWriter(stream, Encoding.GetEncoding(1250));

			if(!string.IsNullOrEmpty(comment))
				writer.Write(comment, true);
	
			InternalWrite(o, true);

			stream.SetLength(stream.Position);
		}

		public void Dispose()
		{
			writer.Close();
		}

		private void InternalWrite(Object o, bool topLevel)
		{
			foreach(IInstance i in o)
			{
				if (i is Value)
					Write((Value)i);
				else
					InternalWrite((Object)i, false);

				if (topLevel)
					writer.WriteLine();
			}
		}

		private void Write(Value value)
		{
			// Values are formatted with the invariant culture, matching the loader's invariant
			// parsing of reals.
			writer.Write(Convert.ToString(value.value, CultureInfo.InvariantCulture), value.definitionType == ValueDefinitionType.token);
		}

		#endregion
	}
}
