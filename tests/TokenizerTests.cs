/*
 * Runs the tokenizer over short texts and compares the token types it yields in typed mode and in
 * its default mode. Tokens() drains a tokenizer from Open until eof, taking the current token
 * before each Advance.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using GALRALIX.X2Core.Text;
using Xunit;

public class TokenizerTests
{
	static List<BodToken> Tokens(Tokenizer tok, string text)
	{
		var list = new List<BodToken>();
		tok.Open(new MemoryStream(Encoding.UTF8.GetBytes(text)));
		for (; !tok.eof; tok.Advance())
			list.Add(tok.tok);
		return list;
	}

	[Fact]
	public void TypedModeTellsNumbersFromNames()
	{
		// The // comment yields no token, and 6 and 1.5 both come out as Number.
		var t = Tokens(new Tokenizer(Tokenizer.ParseFlags.Default | Tokenizer.ParseFlags.typedTokens), "VER: 6; // x\n{ 1.5 P }");
		Assert.Equal(new[] { BodTokenType.Name, BodTokenType.Separator, BodTokenType.Number, BodTokenType.semicolon,
			BodTokenType.beginBlock, BodTokenType.Number, BodTokenType.Name, BodTokenType.endBlock }, t.ConvertAll(i => i.type).ToArray());
		Assert.Equal("6", t[2].text);
		Assert.Equal("{", t[4].text);
	}

	[Fact]
	public void TFileModeKeepsNumbersAsIdents()
	{
		var t = Tokens(new Tokenizer(), "// header\n12;abc;");
		// Without typedTokens, 12 is an ident like abc and the header comment is skipped.
		Assert.Equal(new[] { BodTokenType.ident, BodTokenType.semicolon, BodTokenType.ident, BodTokenType.semicolon }, t.ConvertAll(i => i.type).ToArray());
		Assert.Equal("12", t[0].text);
	}
}
