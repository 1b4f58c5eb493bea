using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GALRALIX.X2Core.StringResources
{
	/// <summary>
	/// A page of strings ("page" element of a game text file).
	/// </summary>
	public class Page : IEnumerable<String>
	{
		/// <summary>
		/// Matches {page,id} unless the brace is escaped. Each number has at most 9 digits
		/// (999999999 &lt; int.MaxValue), so int.Parse in Resolve cannot overflow.
		/// </summary>
		static readonly Regex s_reference = new Regex(@"(?<!\\)\{\s*(\d{1,9})\s*,\s*(\d{1,9})\s*\}");
		/// <summary>
		/// A comment is an unescaped "(" up to the first unescaped ")"; an escaped character such
		/// as \) inside it does not close it.
		/// </summary>
		static readonly Regex s_comment = new Regex(@"(?<!\\)\((?:\\.|[^\\)])*\)");
		static readonly Regex s_escape = new Regex(@"\\([(){}\\])");
		/// <summary>
		/// Caps how deep references are followed, so a string that refers to itself, or a cycle of
		/// strings, still ends.
		/// </summary>
		const int MAX_REFERENCE_DEPTH = 8;

		List<String> m_strings = new List<String>();
		Dictionary<int, String> m_index = new Dictionary<int, String>();

		public int id;
		public string name;
		public string description;
		public bool voice;

		internal PageContainer container;

		internal Page(PageContainer container, int id)
		{
			this.container = container;
			this.id = id;
		}

		public int Count
		{
			get { return m_strings.Count; }
		}

		public String this[int index]
		{
			get { return m_strings[index]; }
		}

		internal String Find(int id)
		{
			String s;
			return m_index.TryGetValue(id, out s) ? s : null;
		}

		/// <summary>
		/// Adds an empty string.
		/// </summary>
		/// <exception cref="System.ArgumentException">The page already has a string of that id.</exception>
		public String CreateString(int id)
		{
			if (m_index.ContainsKey(id))
				throw new ArgumentException(string.Format("String {0} already exists in page {1}.", id, this.id));
			String s = new String(this, id, "");
			m_strings.Add(s);
			m_index.Add(id, s);
			return s;
		}

		public void DeleteString(String s)
		{
			// The index is touched only when the string belonged to this page.
			if (m_strings.Remove(s))
				m_index.Remove(s.id);
		}

		/// <summary>
		/// Sets the text of a string, adding it if missing (a later text file overrides an earlier one).
		/// </summary>
		internal String SetString(int id, string rawText)
		{
			// One String per id: a later file changes the text of the existing object instead of
			// adding a second one.
			String s = Find(id) ?? CreateString(id);
			s.rawText = rawText;
			return s;
		}

		/// <summary>
		/// Replaces the {page,id} references by the texts they name. With unescape the text is made as the game shows it:
		/// comments in parentheses are removed and \( \) \{ \} \\ become the plain characters.
		/// </summary>
		public string TranslateString(string raw, bool unescape)
		{
			if (raw == null)
				return null;
			string result = Resolve(raw, 0);
			if (unescape)
				result = s_escape.Replace(s_comment.Replace(result, ""), "$1");
			return result;
		}

		string Resolve(string raw, int depth)
		{
			// At the depth limit, or when the page has no container, the text comes back with its
			// references unresolved.
			if (depth >= MAX_REFERENCE_DEPTH || container == null)
				return raw;
			return s_reference.Replace(raw, delegate(Match m)
			{
				Page page = container.Find(int.Parse(m.Groups[1].Value));
				String s = page == null ? null : page.Find(int.Parse(m.Groups[2].Value));
				// A reference to a missing page or string stays as written. A found text is
				// resolved one level deeper, so nesting counts toward the limit.
				return s == null || s.rawText == null ? m.Value : page.Resolve(s.rawText, depth + 1);
			});
		}

		public IEnumerator<String> GetEnumerator()
		{
			return m_strings.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
