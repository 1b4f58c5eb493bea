/*
 * Reads job wings from a text stream, where each wing is an integer ID followed by zero or more
 * semicolon-prefixed job IDs, parsing wing after wing until the end of input.
 */
using System.IO;
using System.Collections.Generic;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.JobEditor
{
	/// <summary>
	/// The list itself holds the wing's job IDs in file order.
	/// </summary>
	class JobWing : List <int>
	{
		public int      id;
	}

	class JobWingsLoader : TextLoader
	{
		public static List <JobWing> Load (Stream stream)
		{
			JobWingsLoader loader = new JobWingsLoader();
			return loader.InternalLoad(stream);
		}

		private List <JobWing> InternalLoad (Stream stream)
		{
			this.stream = new Tokenizer(Tokenizer.ParseFlags.SkipNewLines | Tokenizer.ParseFlags.SkipUnknown);
			
			using (this.stream)
			{
				this.stream.Open(stream);
				return InternalLoad();
			}
		}

		private List<JobWing> InternalLoad()
		{
			List <JobWing> wings = new List<JobWing>();

			while (!this.eof)
			{
				JobWing wing = new JobWing();
				wings.Add(wing);

				//	wing ID:

				wing.id = LoadIntVal("wing id", true);

				//	Jobs:

				while (tok.type == BodTokenType.semicolon)
				{
					// The semicolon is stepped over before each job value is read; for example,
					// 4;10;11 gives wing 4 with jobs 10 and 11.
					stream.Advance();

					wing.Add(LoadIntVal("job id", true));
				}
			}

			return wings;
		}
	}
}
