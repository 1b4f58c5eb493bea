/*
 * Enumerates token kinds with fixed numeric codes, then adds alias names that map onto those same
 * codes, so several names compare equal.
 */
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
		comment = 9,
		number = 10,	// only with Tokenizer.ParseFlags.typedTokens; else numbers are idents

		// the names other parts use
		beginBlock = openCurlyBracket, LeftBrace = openCurlyBracket, eol = openCurlyBracket,
		endBlock = closeCurlyBracket, RightBrace = closeCurlyBracket, eob = closeCurlyBracket,
		Separator = colon, Scoper = colon, value = colon,
		Semi = semicolon, Semicolon = semicolon, EndStatement = semicolon, eoe = semicolon,
		EqualSign = equal,
		Name = ident, Ident = ident, Identificator = ident, Integer = ident,
		Number = number,
		String = textString,
		StringComment = comment
	}
}
