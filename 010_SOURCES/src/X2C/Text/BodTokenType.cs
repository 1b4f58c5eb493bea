namespace GALRALIX.X2Core.Text
{
	public enum BodTokenType
	{
		empty = 0,
		colon = 1,
		semicolon = 2,
		openCurlyBracket = 3,
		closeCurlyBracket = 4,
		equal = 5,
		ident = 6,
		textString = 7,
		unclosedString = 8,
		comment = 9
	}
}
