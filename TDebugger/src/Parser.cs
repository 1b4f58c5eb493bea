/*
 * Parses a template file into a Template tree, using a Tokenizer configured to also yield equal
 * signs and strings. Load reads header assignments of the form name = identifier; until the
 * structure keyword. LoadStructure then walks nested braces with an explicit stack and calls
 * LoadValue for each field line. Dispose closes the tokenizer, and every syntax error is raised as
 * a TextLoaderException tied to the offending token.
 */
using System;
using System.IO;
using System.Collections.Generic;

using GALRALIX.X2Core.Text;
using GALRALIX.Text;

namespace GALRALIX.X3E.TDebugger
{
	internal class TemplateParser : IDisposable
	{
		const Tokenizer.ParseFlags MY_PARSE_FLAGS = Tokenizer.ParseFlags.Default | Tokenizer.ParseFlags.equal | Tokenizer.ParseFlags.Strings;
		Tokenizer stream;

		struct Assignment
		{
			public BodToken tok;
			public string name;
			public string value;
		}

		/// <summary>
		/// The using block closes the token stream even when parsing throws, and the description
		/// becomes the bare file name, so "dir/a.tpl" yields "a.tpl".
		/// </summary>
		public static Template Load(string fileName)
		{
			TemplateParser tp = new TemplateParser();
			Template tpl;
		
			using(tp) {
				tpl = tp.InternalLoad(fileName);
			}
			tpl.description = Path.GetFileName(fileName);
			return tpl;
		}

		BodToken tok { get { return stream.tok; } }
		bool eof { get { return stream.eof; } }
		void Advance() { stream.Advance(); }
		void Advance(int offset) { stream.Advance(offset);} 

		Template InternalLoad(string fileName)
		{
			stream = new Tokenizer(MY_PARSE_FLAGS);
			stream.Open(fileName);
			return Load();
		}

		void CheckTokenType(string context, BodTokenType type)
		{
			if(tok.type != type)
				throw TextLoader.TextLoaderException.Make(tok, "{0}: Expected {1} not {2}.", context, type, tok.text);
		}

		string LoadIdent(string context)
		{
			CheckTokenType("", BodTokenType.Identificator);
			string text = tok.text;
			Advance();
			return text;
		}

		private static int stricmp(string a, string b)
		{
			return String.Compare(a, b, true);
		}

		/// <summary>
		/// Only parseFlags and objectName are accepted before structure, and a file that ends
		/// without a structure block returns a template with no fields. Nothing may follow the
		/// top-level closing brace.
		/// </summary>
		Template Load()
		{
			Template t = new Template();

			while(!eof) {
				if(tok.type == BodTokenType.Identificator && tok.text == "structure") {
					Advance();
					if(tok.type != BodTokenType.LeftBrace)
						throw TextLoader.TextLoaderException.Make(tok, "Expected '{{' after '{0}'.", stream.previous.text);
					Advance();
					LoadStructure(t);
					break;
				}

				Assignment av = LoadAssignment();
				switch(av.name) {
				case "parseFlags":
					// The comparison ignores case, so "JOB" or "TFile" also match.
					if(stricmp(av.value, "job") == 0) {
						t.parseFlags = Tokenizer.ParseFlags.None;
						continue;
					}
					if(stricmp(av.value, "tfile") == 0) {
						t.parseFlags = Tokenizer.ParseFlags.TFile;
						continue;
					}
					throw TextLoader.TextLoaderException.Make(av.tok, "Uknown parseFlags value: '{0}'.", av.value);
				
				case "objectName":
					t.objectName = av.value;
					continue;

				default:
					throw TextLoader.TextLoaderException.Make(av.tok, "Uknown property: '{0}'.", av.name);
				}
			}

			if(!eof) 
				throw TextLoader.TextLoaderException.Make(tok, "Additional token(s) found after 'structure' declaration: {0}.", tok.text);

			return t;
		}

		/// <summary>
		/// Both sides must be identifiers, so quoted values are rejected; tok is kept so that
		/// errors point at the start of the statement.
		/// </summary>
		Assignment LoadAssignment()
		{
			Assignment av;

			av.tok = tok;


			av.name = LoadIdent("name");

			if(tok.type != BodTokenType.EqualSign) 
				throw TextLoader.TextLoaderException.Make(tok, "Expected '=' after '{0}', not '{1}'.", stream.previous.text, tok.text);
			
			Advance();

			av.value = LoadIdent("value");

			if(tok.type != BodTokenType.Semicolon)
				throw TextLoader.TextLoaderException.Make(tok, "Expected ';' after '{0}'.", stream.previous.text);

			Advance();

			return av;
		}

		public void Dispose()
		{
			stream.Close();
		}
		/// <summary>
		/// The stack starts with the template itself, whose opening brace the caller already
		/// consumed. Each '{' pushes a child definition added to the current top, and each '}' pops
		/// one.
		/// </summary>
		void LoadStructure(Template tpl)
		{
			Stack<ObjectDefinition> st = new Stack<ObjectDefinition>();
			st.Push(tpl);

			bool done = false;
			while(!eof && !done) {
				switch(tok.type) {
				case BodTokenType.String:
					// A string is a description only when '{' follows; otherwise the stream steps
					// back and LoadValue receives the string, where LoadIdent rejects it.
					Advance();
					if(tok.type == BodTokenType.LeftBrace)
						continue;
					Advance(-1);
					break;

				case BodTokenType.LeftBrace:
					ObjectDefinition od = new ObjectDefinition();
					// Steps back one token to take an optional preceding string as the
					// description, then moves past the brace.
					Advance(-1);
					if(tok.type == BodTokenType.String)
						od.description = tok.text;
					Advance();
					st.Peek().Add(od);
					st.Push(od);
					Advance();
					continue;

				case BodTokenType.RightBrace:
					Advance();
					// Nested objects must end with ';', 'repeat;' (repeat = true) or 'repeat
					// name;' (repeat = that name), while the top-level brace takes no terminator.
					// The repeat value goes to the object still on top, the one being closed.
					if(st.Count > 1) {	// nothing after top level struct level
						if(tok.type != BodTokenType.Semicolon) {
							if(tok.type != BodTokenType.Identificator)
								throw TextLoader.TextLoaderException.Make(tok, "Missing ';' after '{0}'.", BodToken.Name(stream.previous.type));
							if(tok.text != "repeat")
								throw TextLoader.TextLoaderException.Make(tok, "Unexpected here '{0}' expected 'repeat' or ';'.", tok.text);
								
							Advance();
							if(tok.type != BodTokenType.Semicolon) {
								if(tok.type != BodTokenType.Identificator)
									throw TextLoader.TextLoaderException.Make(tok, "Expected identifier or ';' after '{0}', not '{1}'.", stream.previous.text, tok.text);
								st.Peek().repeat = tok.text;
								Advance();
							} else {
								st.Peek().repeat = true;
							}
						}
						Advance();
					}

					st.Pop();
					if(st.Count == 0)
						done = true;
					continue;
				}

				st.Peek().Add(LoadValue());
			}

			// Reached only when the file ends before every brace, including the template's own, is
			// closed.
			if(st.Count > 0)
				throw TextLoader.TextLoaderException.Make(tok, "structure block: End of file reached while looking for closing '}}'.");
		}

		/// <summary>
		/// Field grammar: value or token, then int, float or string, an optional identifier name,
		/// an optional string description, and ';'. The storage type is checked by its text only.
		/// </summary>
		ValueDefinition LoadValue()
		{
			string ident;
			ValueDefinition v = new ValueDefinition();
		
			ident = LoadIdent("type");
			if (ident == "value")
				v.definitionType = ValueDefinitionType.value;
			else if (ident == "token")
				v.definitionType = ValueDefinitionType.token;
			else
				throw TextLoader.TextLoaderException.Make(tok, "Unexpected here '{0}' expected property token type: 'value' or 'token'.", tok.text);
			switch(tok.text) {
			case "int":
				v.valueType = ObjectProperties.ObjectPropertyType.Integer;
				break;
			case "float":
				v.valueType = ObjectProperties.ObjectPropertyType.Float;
				break;
			case "string":
				v.valueType = ObjectProperties.ObjectPropertyType.String;
				break;
			default:
				throw TextLoader.TextLoaderException.Make(tok, "Unexpected here '{0}' expected storage type after '{1}'.", tok.text, stream.previous.text);
			}

			Advance();

			if(tok.type == BodTokenType.Identificator) {
				v.name = tok.text;
				Advance();
			}

			if(tok.type == BodTokenType.String) {
				v.description = tok.text;
				Advance();
			}

			if(tok.type != BodTokenType.Semicolon)
				throw TextLoader.TextLoaderException.Make(tok, "Missing ';' after '{0}'.", BodToken.Name(stream.previous.type));

			Advance();

			return v;
		}
	}

}
