using System;

namespace GALRALIX.X2Core.StringResources
{
	/// <summary>
	/// One text of a page ("t" element of a game text file). A string that was asked for but not found keeps its id
	/// and is not valid.
	/// </summary>
	public class String
	{
		/// <summary>
		/// The string of no text.
		/// </summary>
		public static readonly String Empty = new String(null, 0, null);

		public int id { get; private set; }

		public Page page { get; private set; }

		/// <summary>
		/// The text as stored in the file: with escapes, comments and {page,id} references.
		/// </summary>
		public string rawText { get; set; }

		/// <summary>
		/// The text as the game shows it.
		/// </summary>
		public string text
		{
			// Without a page (a string not found, or Empty) the raw text is returned with nothing
			// resolved.
			get { return page == null ? rawText : page.TranslateString(rawText, true); }
		}

		/// <summary>
		/// True if the string was found.
		/// </summary>
		public bool isValid
		{
			// CreateString gives "", so a created string is valid even while empty; only a missing
			// string has null.
			get { return rawText != null; }
		}

		/// <summary>
		/// True if there is no text.
		/// </summary>
		public bool isEmpty
		{
			get { return string.IsNullOrEmpty(rawText); }
		}

		internal String(Page page, int id, string rawText)
		{
			this.page = page;
			this.id = id;
			this.rawText = rawText;
		}

		public static explicit operator string(String s)
		{
			// A null String converts to null; any other String converts to its displayed text.
			return (object)s == null ? null : s.text;
		}
	}
}
