/*
 * Tests whether one string contains another by lowercasing both; the ignoreCase argument has no
 * effect on the result.
 */
using System;

namespace GALRALIX.X3E.TFileEditor {
	static class MyString
	{
		public static bool Contains(string thisStr, string text, bool ignoreCase)
		{
			return thisStr.ToLower().Contains(text.ToLower());
		}
	}
}
