using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using GALRALIX.X2Core.Text;
using TextWriter = System.IO.TextWriter;

namespace GALRALIX.X2Core
{
	/// <summary>
	/// Compiles BOD text files (bodies and scenes) to the binary BOB/CUT form and decompiles them back.
	/// One instance serves one thread; the errors of the last call are in <see cref="errors"/>.
	/// </summary>
	public class ThreeDeeConverter : IDisposable
	{
		public enum BodFileType { X2, X3 }

		public class Error
		{
			public enum Severity { success, warning, error }
			public enum Code { simplex, syntax, format }

			public readonly Severity severity;
			public readonly Code code;
			public readonly string text;
			public readonly int line, column;

			public Error(Severity severity, Code code, string text) : this(severity, code, text, 0, 0) { }

			public Error(Severity severity, Code code, string text, int line, int column)
			{
				this.severity = severity;
				this.code = code;
				this.text = text;
				this.line = line;
				this.column = column;
			}

			public bool succeeded { get { return severity == Severity.success; } }
			public bool failed { get { return severity == Severity.error; } }
			public bool isWarning { get { return severity == Severity.warning; } }
		}

		/// <summary>Model dimensions along x, z and y, and the diagonal of the box.</summary>
		public class ScanResult
		{
			public double a, b, c, diameter;
		}

		public List<Error> errors = new List<Error>();

		public static Version GetVersion()
		{
			return typeof(ThreeDeeConverter).Assembly.GetName().Version;
		}

		public void Compile(Stream bod, Stream bob, BodFileType type)
		{
			errors.Clear();
			// Buffering in memory means the output stream receives nothing when compilation fails.
			var bin = new MemoryStream();
			using (var tok = new Tokenizer(Tokenizer.ParseFlags.defaultBod))
			{
				tok.Open(bod);
				try
				{
					new BodTranscoder(tok, bin, type == BodFileType.X3).Run();
				}
				catch (BodTranscoder.BodException e)
				{
					// Only BodException is recorded; any other exception propagates to the caller.
					errors.Add(new Error(Error.Severity.error, Error.Code.syntax, e.Message, e.line, e.column));
					return;
				}
			}
			bin.WriteTo(bob);
		}

		public void Decompile(Stream bob, string fileName, Stream bod)
		{
			errors.Clear();
			var text = new StringWriter(CultureInfo.InvariantCulture);
			text.WriteLine("// {0} - decompiled by ThreeDeeConverter {1}", fileName, GetVersion());
			try
			{
				new BodTranscoder(bob, text).Run();
			}
			catch (BodTranscoder.BodException e)
			{
				errors.Add(new Error(Error.Severity.error, Error.Code.format, e.Message));
				return;
			}
			// UTF8Encoding(false) writes no byte order mark.
			byte[] bytes = new UTF8Encoding(false).GetBytes(text.ToString());
			bod.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Measures the points of a binary body.</summary>
		public ScanResult Scan(Stream bob)
		{
			var reader = new BodTranscoder(bob, TextWriter.Null);
			reader.Run();
			if (reader.points.Count == 0)
				throw new ApplicationException("The file holds no points.");
			// Cloning keeps the first point itself unchanged while min and max are updated.
			int[] min = (int[])reader.points[0].Clone(), max = (int[])min.Clone();
			foreach (var p in reader.points)
			{
				for (int i = 0; i < 3; i++)
				{
					min[i] = Math.Min(min[i], p[i]);
					max[i] = Math.Max(max[i], p[i]);
				}
			}
			var r = new ScanResult();
			// The cast makes each subtraction run in double, avoiding int overflow. For points
			// (0,0,0) and (3,4,12): a is 3, b is 12, c is 4, and diameter is sqrt(9+144+16), which
			// is 13.
			r.a = (double)max[0] - min[0];
			r.b = (double)max[2] - min[2];
			r.c = (double)max[1] - min[1];
			r.diameter = Math.Sqrt(r.a * r.a + r.b * r.b + r.c * r.c);
			return r;
		}

		public void Dispose()
		{
			// Disposing only clears the error list.
			errors.Clear();
		}
	}
}
