/*
 * Matches strings against shell-style wildcards by turning each pattern into an anchored,
 * case-insensitive regular expression. In that expression '*' matches any run of characters, '?'
 * matches one character, '\' makes the next character literal, and every other character is
 * escaped. An instance builds its regexes once in the constructor: one for the whole pattern, and
 * one each for the parts before and after the pattern's last dot. IsFileNameMatch uses those two
 * parts to test a file's name and its extension separately. The static overloads split and convert
 * the pattern again on every call.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace GALRALIX.Text
{
	public class Wildcard
	{
		private Regex m_regEx = null;
		private Regex m_fileRegEx = null;
		private Regex m_ExtRegEx = null;

		public Wildcard(string wildcard)
		{
			m_regEx = RegExFromString(wildcard);

			// Splits at the last dot, so "*.tar.gz" gives name "*.tar" and extension "gz". A
			// pattern with no dot leaves m_ExtRegEx null, and then any extension is accepted.
			int pos = wildcard.LastIndexOf('.');
			string nameWildcard, extWildcard;
			if (pos >= 0)
			{
				nameWildcard = wildcard.Substring(0, pos);
				extWildcard = wildcard.Substring(pos + 1);
			}
			else
			{
				nameWildcard = wildcard;
				extWildcard = null;
			}

			m_fileRegEx = RegExFromString(nameWildcard);
			if (extWildcard != null)
			{
				m_ExtRegEx = RegExFromString(extWildcard);
			}
		}

		private static Regex RegExFromString(string input)
		{
			return new Regex(ConvertToRegex(input), RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Checks whether the whole input matches the wildcard.
		/// </summary>
		/// <param name="input">Input string.</param>
		/// <returns>True if the whole input matches the wildcard, otherwise false.</returns>
		public bool IsMatch(string input)
		{
			return m_regEx.IsMatch(input);
		}

		public bool IsFileNameMatch(string fileName)
		{
			string name;
			// GetExtension keeps the leading dot (".txt"), which is stripped. For "a.txt", ext is
			// "txt" and name is the first 5-3-1=1 characters, "a".
			string ext = Path.GetExtension(fileName);
			if (ext.Length > 0)
				ext = ext.Substring(1); 

			if (string.IsNullOrEmpty(ext))
			{
				name = fileName;
			}
			else
			{
				name = fileName.Substring(0, fileName.Length - ext.Length - 1);
			}

			bool result = m_fileRegEx.IsMatch(name);
			// The extension is tested only after the name has matched. A file with no extension is
			// tested as "", so "*.*" still matches "README".
			if (result && m_ExtRegEx != null)
			{
				result = m_ExtRegEx.IsMatch(ext);
			}

			return result;
		}

		/// <summary>
		/// Checks whether the whole input matches the wildcard.
		/// </summary>
		/// <param name="text">Input string.</param>
		/// <param name="wildcard">Wildcard string.</param>
		/// <returns>True if the whole input matches the wildcard, otherwise false.</returns>
		public static bool IsMatch(string text, string wildcard)
		{
			return Regex.IsMatch(text, ConvertToRegex(wildcard), RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Tries to convert a wildcard to a simple regex.
		/// </summary>
		/// <param name="wildcard">Wildcard string.</param>
		/// <returns>Regex string.</returns>
		private static string ConvertToRegex(string wildcard)
		{
			StringBuilder result = new StringBuilder(wildcard.Length + 8);

			// The ^ and $ anchors make the whole input match, so "a?c" becomes "^a.c$" and rejects
			// "xabc".
			result.Append("^");

			for (int i = 0; i < wildcard.Length; i++)
			{
				switch (wildcard[i])
				{
					case '*':
						result.Append(".*");
						break;
					case '?':
						result.Append(".");
						break;
					// A backslash makes the following character literal, so "\*" matches only an
					// asterisk. A backslash at the very end of the pattern is dropped.
					case '\\':
						if (i < wildcard.Length - 1)
						{
							result.Append(Regex.Escape((wildcard[++i]).ToString()));
						}
						break;
					default:
						result.Append(Regex.Escape(wildcard[i].ToString()));
						break;
				}
			}

			result.Append("$");

			return result.ToString();
		}

		/// <summary>
		/// Splits and matches the same way as the instance method, but builds the regexes on each
		/// call.
		/// </summary>
		public static bool IsFileNameMatch(string fileName, string wildcard)
		{
			int pos = wildcard.LastIndexOf('.');
			string nameWildcard, extWildcard;
			if (pos >= 0)
			{
				nameWildcard = wildcard.Substring(0, pos);
				extWildcard = wildcard.Substring(pos + 1);
			}
			else
			{
				nameWildcard = wildcard;
				extWildcard = null;
			}

			string name, ext;
			ext = Path.GetExtension(fileName);
			if (ext.Length > 0)
				ext = ext.Substring(1);
			if (string.IsNullOrEmpty(ext))
			{
				name = fileName;
			}
			else
			{
				name = fileName.Substring(0, fileName.Length - ext.Length - 1);
			}

			bool result = IsMatch(name, nameWildcard);
			if (result && extWildcard != null)
			{
				result = IsMatch(ext, extWildcard);
			}

			return result;
		}
	}

}
