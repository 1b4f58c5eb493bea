/*
 * Reads "name : data ;" statements from a stream into an ordered list of icon records. The static
 * Load builds a loader whose tokenizer handles comments, scoping operators and strings, parses
 * until end of input, then closes both streams; a missing ':' or ';' throws. FindByName scans the
 * list linearly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TFileEditor
{
	class TCIconMap : List<TCIconMap.Record>
	{
		public struct Record
		{
			public string iconName, iconDataName;
			public bool isEmpty
			{ get { return iconName == null && iconDataName == null; } }
			
			public static Record Empty = new Record();
		}
		
		public Record FindByName(string name)
		{
			foreach(Record r in this)
				if (r.iconName == name)
					return r;
			// Duplicates resolve to the first entry; no match returns Empty, where isEmpty is
			// true.
			return Record.Empty;
		}
	}

	class IconConfigLoader : TextLoader
	{
		public static TCIconMap Load(Stream stream)
		{
			IconConfigLoader l = new IconConfigLoader();
			return l.InternalLoad(stream);
		}
		
		public TCIconMap InternalLoad(Stream stream)
		{
			this.stream = new Tokenizer(Tokenizer.ParseFlags.Comments | Tokenizer.ParseFlags.ScopingOperators | Tokenizer.ParseFlags.Strings);
			this.stream.Open(stream);
			
			try
			{
				return Load();
			}
			finally
			{
				this.stream.Close();
				// The caller's stream is closed too, even when parsing throws.
				stream.Close();
			}
		}

		TCIconMap Load()
		{
			TCIconMap m = new TCIconMap();
			
			while(!eof)
			{
				TCIconMap.Record r = new TCIconMap.Record();
				
				r.iconName = tok.text;
				
				stream.Advance();
				if (tok.type != BodTokenType.Scoper)
					throw new ApplicationException(string.Format("Expected ':' after {0}.", stream.previous.text));
				
				stream.Advance();
				
				r.iconDataName = tok.text;
				// The word null means the icon has no data name.
				if (r.iconDataName == "null")
					r.iconDataName = null;
				
				stream.Advance();
				if (tok.type != BodTokenType.EndStatement)
					throw new ApplicationException(string.Format("Expected ';' after {0}.", stream.previous.text));
				
				stream.Advance();
				
				m.Add(r);
			}
			
			return m;
		}		
	}
}
