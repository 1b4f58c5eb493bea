/*
 * Reads numbered language names from a text file with entries of the form code:name; and exposes
 * them for enumeration and for data binding. Load returns an empty list when the file is missing
 * or cannot be opened. It stops at the first entry that breaks the code, colon, name, semicolon
 * sequence, keeping the entries already read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using GALRALIX.X2Core;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E
{
	public struct LanguageCode
	{
		public int code { get; set; }

		public string name { get; set; }

		public string fullName
		{
			// For code 49 and name "German" this gives "German (49)".
			get { return string.Format("{0} ({1})", name, code); }
		}
	}

	public class LanguageCodes : IEnumerable<LanguageCode>, IListSource
	{
		private List<LanguageCode> m_list = new List<LanguageCode>();

		public static LanguageCodes Load(string fileName)
		{
			LanguageCodes result = new LanguageCodes();

			if (File.Exists(fileName))
			{
				Tokenizer tokenizer = new Tokenizer(Tokenizer.ParseFlags.slash | Tokenizer.ParseFlags.colon);
				try
				{
					tokenizer.Open(fileName);
				}
				catch
				{
					return result;
				}

				LanguageCode code;
				while (!tokenizer.eof)
				{
					code = new LanguageCode();

					BodToken tok = tokenizer.tok;
					code.code = Conversion.atoi(tok.text);
					tokenizer.Advance();

					// An entry that is missing its colon or its semicolon is not added, and
					// reading stops there.
					if (tokenizer.tok.type != BodTokenType.colon)
					{
						break;
					}

					tokenizer.Advance();
					code.name = tokenizer.tok.text.Trim();

					tokenizer.Advance();
					if (tokenizer.tok.type != BodTokenType.semicolon)
					{
						break;
					}

					tokenizer.Advance();

					result.Add(code);
				}

				tokenizer.Close();
			}

			return result;
		}

		public int Count { get { return m_list.Count; } }

		private void Add(LanguageCode code)
		{
			m_list.Add(code);
		}

		public IEnumerator<LanguageCode> GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		bool IListSource.ContainsListCollection
		{
			get { return false; }
		}

		System.Collections.IList IListSource.GetList()
		{
			// Returns the internal list itself rather than a copy, so bound controls see the same
			// entries.
			return m_list;
		}
	}
}
