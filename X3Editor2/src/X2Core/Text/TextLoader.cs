using System;

using System.Globalization;

namespace GALRALIX.X2Core.Text
{
    /// <summary>
    /// Base class for token-driven loaders. Helpers check the current token, throw with line and
    /// column context, and advance only once a value is accepted.
    /// </summary>
    public abstract class TextLoader : IDisposable
    {
        public class TextLoaderException : ApplicationException
        {
            public TextLoaderException(string msg) : base(msg) { }

            /// <summary>
            /// Constructs exception for eof condition.
            /// </summary>
            /// <param name="fieldName">Name of field loaded when eof occurred. (Context)</param>
            /// <returns>Constructed exception.</returns>
            public static TextLoaderException Eof(string fieldName)
            {
                return new TextLoaderException(string.Format(
                    "Unexpected end of file found while trying to load {0}.",
                    fieldName));
            }

            /// <summary>
            /// Constructs exception for unexpected token error.
            /// </summary>
            /// <param name="t">Bad token.</param>
            /// <param name="context">Context - in which we got bad token.</param>
            /// <param name="expected">Expected token or expected token range/description.</param>
            /// <returns>Constructed exception.</returns>
            public static TextLoaderException BadToken(BodToken t, string context, string expected)
            {
                return Make(t, "{0} - Unexpected here '{1}' - expected {2}.",
                    context, t.text, expected);
            }

            /// <summary>
            /// Prefixes every message with the token position, line (Y) first, then column (X).
            /// </summary>
            public static TextLoaderException Make(BodToken t, string format, params object[] args)
            {
                return new TextLoaderException(string.Format(
                    "Line {0}, col {1}: {2}", 
                    t.coords.Y, 
                    t.coords.X,
                    string.Format(format, args)));
            }
        }

        protected Tokenizer stream;

        protected BodToken tok
        {
            get
            {
                return stream.tok;
            }
        }

        protected bool eof
        {
            get
            {
                return stream.eof;
            }
        }

        /// <summary>
        /// Throws if eof is encountered.
        /// </summary>
        /// <param name="fieldName">Context for error message.</param>
        /// <returns>True, if not EOF (can be used in ensure type methods)</returns>
        protected bool NotEof(string fieldName)
        {
            // End of input is detected by an empty current token, not by the eof property.
            if (stream.tok.isEmpty)
            {
                throw TextLoaderException.Eof(fieldName);
            }
            return true;
        }

        /// <summary>
        /// Peeks value of current token, throws if bad token type is encountered.
        /// Does not advance.
        /// </summary>
        /// <param name="fieldName">Context for error message.</param>
        /// <returns>Identifier contained in token.</returns>
        protected string PeekIdent(string fieldName)
        {
            // Only checks the token; the caller must advance past the identifier.
            CheckTokenType(fieldName, BodTokenType.ident);
            string ret = stream.tok.text;
            return ret;
        }

        /// <summary>
        /// Ensures current token is an identifier and has specified value. Advances if true.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <param name="expectedValue">Expected identifier value.</param>
        protected void CheckIdent(string context, string expectedValue)
        {
            NotEof(context);
            // The type and the exact text must both match, and the text comparison is
            // case-sensitive.
            if (stream.tok.type != BodTokenType.ident ||
                stream.tok.text != expectedValue)
            {
                throw TextLoaderException.BadToken(stream.tok, context,
                    "'" + expectedValue + "'");
            }
            stream.Advance();
        }

        /// <summary>
        /// Ensures current token is of specific type. Does not advance.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <param name="type">Expected token type</param>
        protected void CheckTokenType(string context, BodTokenType type)
        {
            NotEof(context);
            if (stream.tok.type != type)
            {
                string expected;
                // When a previous token exists, naming it tells the user what the misplaced token
                // followed.
                BodToken prev = stream.previous;
                if (!prev.isEmpty)
                {
                    expected = string.Format("'{0}' after '{1}'",
                        BodToken.Name(type),
                        stream.previous.text);
                }
                else
                {
                    expected = string.Format("'{0}'", BodToken.Name(type));
                }
                throw TextLoaderException.BadToken(stream.tok, context, expected);
            }
        }

        /// <summary>
        /// Loads an integer value from value; semicolon.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <returns>Loaded value.</returns>
        protected int LoadIntVal(string context)
        {
            return LoadIntVal(context, false);
        }

        /// <summary>
        /// Loads an integer value from value; semicolon.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <param name="noSemicolon">If true, semicolon not required after value.</param>
        /// <returns>Loaded value.</returns>
        protected int LoadIntVal(string context, bool noSemicolon)
        {
            int ret;
            string str = PeekIdent(context);
            // The failure is reported at the value token itself, because nothing has advanced yet.
            if (!Conversion.TryParseInt(str, out ret))
            {
                throw TextLoaderException.Make(
                    stream.tok,
                    "{0} - expected integer value, got '{1}'.",
                    context,
                    stream.tok.text
                    );
            }
            stream.Advance();

            // With noSemicolon, the following token is left unread for the caller.
            if (!noSemicolon)
            {
                CheckTokenType(context, BodTokenType.semicolon);
                stream.Advance();
            }
            return ret;
        }

        /// <summary>
        /// Loads a float value from value; semicolon.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <returns>Loaded value.</returns>
        protected float LoadFloatVal(string context)
        {
            double ret;
            string str = PeekIdent(context);
            // The invariant culture keeps '.' as the decimal separator whatever the user's locale.
            // The value is parsed as double and then narrowed to float, so extra precision is
            // lost.
            if (!double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out ret))
            {
                throw TextLoaderException.Make(
                    stream.tok,
                    "{0} - expected float value, got '{1}'.",
                    context,
                    stream.tok.text
                    );
            }
            stream.Advance();
            // Unlike LoadIntVal, there is no overload here that skips the semicolon, so one is
            // always required.
            CheckTokenType(context, BodTokenType.semicolon);
            stream.Advance();
            return (float)ret;
        }

        /// <summary>
        /// Gets value of current ident token and advances. Checks and requires semicolon after value.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <returns>Value contained in ident token.</returns>
        protected string LoadVal(string context)
        {
            return LoadVal(context, false);
        }

        /// <summary>
        /// Gets value of current ident token and advances. Checks and optionally requires semicolon after value.
        /// </summary>
        /// <param name="context">Context for error message.</param>
        /// <param name="noSemicolon">If true, semicolon not required after value.</param>
        /// <returns>Value contained in ident token.</returns>
        protected string LoadVal(string context, bool noSemicolon)
        {
            string ret = PeekIdent(context);
            stream.Advance();
            if (!noSemicolon)
            {
                CheckTokenType(context, BodTokenType.semicolon);
                stream.Advance();
            }
            return ret;
        }

        /// <summary>
        /// An empty field appears as a bare semicolon. It is consumed and returned as "", so a
        /// missing value never fails. Otherwise a value and its semicolon are both required.
        /// </summary>
        protected string LoadIdent(string context)
        {
            if (tok.type == BodTokenType.semicolon)
            {
                stream.Advance();
                return "";
            }
            else
            {
                return LoadVal(context);
            }
        }

        /// <summary>
        /// Repeated calls do nothing after the first, because stream is cleared. Overrides should
        /// call this base method to close the tokenizer.
        /// </summary>
        public virtual void Dispose()
        {
            if (stream != null)
            {
                stream.Close();
            }
            stream = null;
        }
    }
}
