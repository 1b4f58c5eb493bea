/*
 * Turns text lines into BodToken values carrying 1-based column and line positions, read through
 * the base class's tok and Advance cursor. ';', '{' and '}' are always tokens; ParseFlags decide
 * whether spaces and tabs split words, '/' starts a comment to line end, ':' and '=' become
 * tokens, and double quotes delimit strings. OnCharacter keeps the start of the pending word in
 * m_old and, at a delimiter, emits the text since then as an identifier or string, followed by the
 * delimiter's own token. OnLine resets per-line state and, when comments are kept, emits the
 * previous line's comment text first.
 */
using System;
using System.Drawing;

using GALRALIX.IO;
using GALRALIX.Text;

namespace GALRALIX.X2Core.Text
{
	using sc = Char;
	
  // ----------------------------------------------------------------
  // BodToken

  public struct BodToken
  {
    public BodTokenType type;
    public Point coords;

    string m_rawText;
    
    public string text {get {
      // Types ordered before ident have no raw text and take their text from NAMES, which is
      // indexed by the type's numeric value, so its order must follow BodTokenType.
      return type < BodTokenType.ident ? Name(type) : m_rawText;
    }}
    
    public static string Name(BodTokenType type)
    {
      return NAMES[(int)type];
    }

    private static readonly string[] NAMES = new string[] {
      "",
      ":",
      ";",
      "{",
      "}",
      "=",
      "identifier",
      "string",
      "unclosedString",
      "comment",
      "number",
    };
    
    public BodToken(BodTokenType type, string value) {
      this.type = type;
      this.m_rawText = value;
      this.coords = Point.Empty;
    }
    
    public BodToken(BodTokenType type) {
      this.type = type;
      this.m_rawText = null;
      this.coords = Point.Empty;
    }

    public bool isEmpty {get {return type == BodTokenType.empty;}}
    
    public static BodToken Empty = new BodToken(BodTokenType.empty);

  }

  // ----------------------------------------------------------------
  
  public class Tokenizer : TextTokenizerBase<BodToken> {
  	[Flags]
  	public enum ParseFlags {
  		none			= 0,
  		slash			= 1,
  		whitespace= 2,
  		colon			= 4,
  		equal			= 8,
  		quotedString = 16,
  		commentAsToken = 32,
  		typedTokens = 64,	// numbers come as BodTokenType.number, not ident

  		// Common flags
      defaultBod = whitespace | slash | colon,
  		defaultTFile  =  whitespace | slash,
  		defaultJob  = none,

  		// the names other parts use
  		Default = defaultBod, None = none, TFile = defaultTFile,
  		ParseComments = commentAsToken, UseRealValues = none,
  		SkipComments = slash, Comments = slash, useReservedTokens = slash, SkipUnknown = slash,
  		SkipWhitespace = whitespace, SkipNewLines = whitespace, ignoreNewLine = whitespace,
  		ScopingOperators = colon, operators = colon | equal,
  		Strings = quotedString
  	}
  	
    ParseFlags m_parseFlags = ParseFlags.none;
    int        m_old = 0;
    bool       m_inComment = false;
    bool       m_inString = false;
    string     m_oldLine;

    /// <summary>
    /// The default splits on whitespace and '/' only, so ':' and '=' stay inside words.
    /// </summary>
    public Tokenizer() : this(ParseFlags.defaultTFile) {
    }

    public Tokenizer(ParseFlags flags) {
      m_parseFlags = flags;
    }

    void Add(int line, int col, BodTokenType type) {
      Add(line, col, type, null);
    }

    void Add(int line, int col, BodTokenType type, string str) {
      double number;
      // With typedTokens, an identifier that parses as an invariant-culture double becomes a
      // number: "1.5e3" does, while "1,5" stays an identifier.
      if (type == BodTokenType.ident && (m_parseFlags & ParseFlags.typedTokens) > 0 &&
          double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
        type = BodTokenType.number;
      var token = new BodToken(type, str);
      token.coords = new Point(col, line);
      m_tokens.Add(token);
    }
    
    protected override void OnLine(int lineIdx) {
      // The comment runs from just after '/' to the end of the previous line and is emitted at
      // position (0, 0).
      if (m_inComment && (m_parseFlags & ParseFlags.commentAsToken) > 0) {
        Add(0, 0, BodTokenType.comment, m_oldLine.Substring(m_old));
      }
      m_old = 0;
      m_inComment = false;
      m_oldLine = currentLine;
    }
    
    protected override void OnCharacter(sc ch, Point pos) {
    	bool   flush = false;
    	BodTokenType token = (BodTokenType)(-1);
    	BodTokenType str   = BodTokenType.ident;

    	if (m_inComment) {
        return;
      }
    	if (m_inString && ch != '"' && ch != '\x0') {
    		return;
    	}
    	
      switch (ch) {
      	case '\x0':
      	case '\t':
      	case ' ':
      		// The end-of-line '\0' always flushes; spaces and tabs flush only with the whitespace
      		// flag, otherwise they stay inside the word.
      		if ((m_parseFlags & ParseFlags.whitespace) > 0 || ch == '\x0') {
      			flush = true;
      			break;
      		}
      		break;
      	case ';':
      		flush = true;
      		token = BodTokenType.semicolon;
      		break;
      	case '{': case '}':
      		flush = true;
      		token = ch == '{' ? BodTokenType.beginBlock : BodTokenType.endBlock;
      		break;
      	case '/':
      		if ((m_parseFlags & ParseFlags.slash) > 0) {
	      		flush      = true;
  	    		m_inComment   = true;
    	  		if ((m_parseFlags & ParseFlags.commentAsToken) > 0) {
    	  			m_old = pos.X+1;
    	  		}
    	  	}
      		break;
      	case ':':
      		if ((m_parseFlags & ParseFlags.colon) > 0) {
      			flush = true;
      			token = BodTokenType.colon;
      		}
      		break;
      	case '=':
      		if ((m_parseFlags & ParseFlags.equal) > 0) {
      			flush = true;
      			token = BodTokenType.equal;
      		}
      		break;
      	case '<':
      		break;
      	case '|':
      		break;
      	case '"': 
      		if ((m_parseFlags & ParseFlags.quotedString) > 0) {
      			if (m_inString) {
      				str = BodTokenType.textString;
      			}
      			m_inString = !m_inString;
      			flush = true;
      		}
      		break;
      }
      
      // Example with whitespace and quotedString on, for the text a "b c"; : the space after 'a'
      // emits ident "a" at column 1, the first quote only moves m_old, the closing quote emits
      // textString "b c" at column 4, and ';' emits a semicolon at column 8. An empty "" still
      // yields a textString, because that test ignores length.
      if (flush && pos.X > m_old || str == BodTokenType.textString) {
      	// When the line ends inside a string, the text after the opening quote becomes
      	// unclosedString and string mode is reset.
      	Add(pos.Y, m_old + 1, m_inString && ch != '"' ? BodTokenType.unclosedString : str, currentLine.Substring(m_old, pos.X - m_old));
      	if (ch != '"') m_inString = false;
      }
      
      if (token != (BodTokenType)(-1)) {
      	Add(pos.Y, pos.X +1, token);
      }
      
    	// The next word starts just after the delimiter.
    	if (token != (BodTokenType)(-1) || flush) {
    		m_old = pos.X + 1;
    	}
    }
  }
}
