using System;
using System.Collections.Generic;
using System.Text;

namespace GALRALIX.IO {
	/// <summary>
	/// Same parser as CommandLineDefinition with its own nested list type. It differs in '/'
	/// handling, in bare "--", and in which short switch of a group gets the value.
	/// </summary>
	class SupportedCommandLineOptions {
		public SupportedCommandLineOptions() {
		}
		public CommandLineSwitchList switches = new CommandLineSwitchList();
		public List<CommandLineArgumentDefinition> arguments = new List<CommandLineArgumentDefinition>();
		
		public bool switchesAreMandatory { get; set; }

		#region CommandLineSwitchList : List<CommandLineSwitchDefinition>

		/// <summary>
		/// Linear search where the first match wins and a miss gives null. Add returns its argument
		/// so fields can be set on it afterwards.
		/// </summary>
		public class CommandLineSwitchList : List<CommandLineSwitchDefinition> {

			public CommandLineSwitchDefinition Add(CommandLineSwitchDefinition sw) {
				base.Add(sw);
				return sw;
			}
			public CommandLineSwitchDefinition Find(string longName) {
				foreach (CommandLineSwitchDefinition sw in this) {
					if (sw.longName == longName) {
						return sw;
					}
				}
				return null;
			}

			public CommandLineSwitchDefinition Find(char shortName) {
				foreach (CommandLineSwitchDefinition sw in this) {
					if (sw.shortName == shortName) {
						return sw;
					}
				}
				return null;
			}
		}
		#endregion

		public ReceivedCommandLineArguments Parse() {
			return this.Parse(Environment.CommandLine);
		}
		public ReceivedCommandLineArguments Parse(string cmdline) {
			ReceivedCommandLineArguments parsed = new ReceivedCommandLineArguments();
			List<string> split = ParseCmdLine(cmdline + ' ');
			ParseTokens(split, parsed);

			if (switchesAreMandatory && parsed.switches.Count == 0) {
				throw CommandLineException.Create("No switch was specified.");
			}
			return parsed;
		}

		///<summary>Process the command line arguments and split them into tokens.
		///   Refs http://www.codeproject.com/csharp/mycommandline.asp</summary>
		///<param name="cmdline">The command line from the environment.
		///   It must have extra spaces at the end, or the last will be lost.</param>
		///<returns>The command line arguments split into an array.</returns>
		private List<string> ParseCmdLine(string cmdline) {
			// The quote character closes the token and is dropped. "" and runs of spaces yield no
			// token. Example: a "b c" gives a and b c.
			List<string> split = new List<string>();
			int lastSpace = 0;
			bool quoted = false;
			for (int i = 0; i < cmdline.Length; i++) {
				char ch = cmdline[i];
				bool force = false;
				if (ch == '"') {
					force = true;
					quoted = !quoted;
				}
				if (quoted == false && ch == ' ' || force) { // space found
					if (i - lastSpace > 0) {
						string part = cmdline.Substring(lastSpace, i - lastSpace);
						split.Add(part);
					}
					lastSpace = i + 1;
				}
			}
			return split;
		}

		/// <summary>
		/// Token 0 is never read, because with Environment.CommandLine it is the program path. Any
		/// token starting with '-' or '/' is a switch on every platform, so '/path' never becomes
		/// an argument.
		/// </summary>
		private void ParseTokens(List<string> tokens, ReceivedCommandLineArguments args) {
			//this is a bit simplistic - would fail with ie. -s"fa/d" in quotes
			for (int i = 1; i < tokens.Count; i++) {
				string next = tokens[i];
				if (next.Length == 0) {
					continue;
				}

				//arguments that start with dash or slash are processed as switches
				if (next[0] == '-' || next[0] == '/') {
					int val_start = next.IndexOfAny(new char[]{':', '='});						
					string val = null;

					//no colon or equals -> no value
					if (val_start == -1) {
						val_start = next.Length;
					
					//colon/equals is last char -> value is in next token
					} else if (val_start == next.Length - 1) {
						// The next token is taken as the value even when it begins with '-'.
						i++;
						val = tokens[i];
					
					//value is in the same token after colon/equals 
					} else {
						val = next.Substring(val_start + 1);
					}
					string sw = next.Substring(0, val_start);

					//long switch recognized with '--' prefix
					if (sw.Length > 1 && sw[0] == '-' && sw[1] == '-') {
						string longName = sw.Substring(2);
						// A bare "--" is rejected before its last character is read.
						if (longName.Length == 0) {
							throw CommandLineException.Create("Unknown switch '{0}'.", sw);
						}
						
						//switch with '+' or '-' at the end should get assigned 'tripple' value
						char chr = longName[longName.Length - 1];
						if (chr == '+' || chr == '-') {
							longName = longName.Substring(0, longName.Length - 1);
						}

						// chr is the last character even when it is not '+' or '-'; AddSwitch acts
						// only on those two.
						this.AddSwitch(args, longName, '\0', val, chr);

					//short switches récognized with single '-' or '/' prefix
					} else {
						sw = sw.Substring(1);

						//multiple short switches can be mixed together into an token
						//like: -abc:xyz = -a -b -c:xyz (it's also posible to drop /,-,= and create /abcxyz)
						//note the data value is attached to the last switch
						for (int k = 0; k < sw.Length; k++) {
							char short_name = sw[k];
							char chr;
							if (k < sw.Length - 1) {
								chr = sw[k + 1];
								if (chr == '+' || chr == '-') {
									k++;
								}
							} else {
								chr = '\0';
							}

							// After k skips a modifier it can reach the last index. In -ab+:x, b
							// therefore gets both '+' and "x", and AddSwitch rejects that for any
							// switch type.
							this.AddSwitch(args, null, short_name, (k >= sw.Length - 1) ? val : null, chr);
						}
					}

				//token wasn't recognized as switch -> it's an argument
				} else {
					args.arguments.Add(next);
				}
			}
		}

		/// <summary>
		/// The order of the checks decides the message: tripple with value, none with value, then
		/// '+' or '-' on a non-tripple switch. A tripple switch without modifier keeps a null
		/// value.
		/// </summary>
		private void AddSwitch(ReceivedCommandLineArguments args, string longName, char shortName, string val, char ch) {
				string name = (string.IsNullOrEmpty(longName)) ? shortName.ToString() : longName;

				CommandLineSwitchDefinition sw;
				if (string.IsNullOrEmpty(longName)){
					sw = this.switches.Find(shortName);
				} else {
					sw = this.switches.Find(longName);
				}

				if (sw == null) {
					throw CommandLineException.Create("Unknown switch '{0}'.", name);
				}

				//a switch with a value must get one, and vice versa
				if (sw.dataType == CommandLineSwitchType.tripple && val != null) {
					throw CommandLineException.Create("Only + and - are valid modifiers for switch '{0}'.", name);
				}

				if (sw.dataType == CommandLineSwitchType.none && val != null) {
					throw CommandLineException.Create("No modifiers are allowed for switch '{0}'.", name);
				}

				if (sw.dataType != CommandLineSwitchType.tripple && (ch == '+' || ch == '-')) {
					throw CommandLineException.Create("'{0}' modifier not allowed on switch '{1}'.", ch, name);
				}
				

				if (ch == '+') {
					val = "1";
				} else if (ch == '-') {
					val = "-1";
				}

				args.switches.Add(ReceivedCommandLineSwitch.Create(sw, val));
		}

		public string GetSwitchDescription() {

			StringBuilder sb = new StringBuilder();
			{ //usage line
				sb.Append("Usage: ");
				
				string exe = System.IO.Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);

				//quote program name if it is prohibiting spaces in file name
				if (exe.IndexOf(' ') >= 0) {
					sb.AppendFormat("\"{0}\"", exe);
				} else {
					sb.Append(exe);
				}
				
				if (switches.Count > 0) {
					sb.Append(' ');
					sb.Append(switchesAreMandatory ? '<' : '[');
					sb.Append("switches");
					sb.Append(switchesAreMandatory ? '>' : ']');
				}
				if (arguments.Count > 0) {
					foreach (CommandLineArgumentDefinition arg in this.arguments) {
						sb.Append(' ');
						if (arg.repeatable) {
							sb.Append(arg.mandatory ? '<' : '[');
						}
						sb.Append(arg.mandatory || arg.repeatable ? '<' : '[');
						sb.Append(arg.name);
						sb.Append(arg.mandatory || arg.repeatable? '>' : ']');
						if (arg.repeatable) {
							sb.Append("...");
							sb.Append(arg.mandatory ? '>' : ']');
						}
					}
				}
			}

			if (this.switches.Count > 0) {
				sb.AppendLine();
				sb.AppendLine();
				sb.AppendLine("Switches:");
				foreach (CommandLineSwitchDefinition sw in this.switches) {
					
					string dataDesc = null;
					switch (sw.dataType) {
						case CommandLineSwitchType.number:
							dataDesc = string.IsNullOrEmpty(sw.dataName) ? "number" : sw.dataName;
							break;
						case CommandLineSwitchType.text:
							dataDesc = string.IsNullOrEmpty(sw.dataName) ? "text" : sw.dataName;
							break;
						case CommandLineSwitchType.tripple:
							dataDesc = "+-";
							break;
					}
					
					if (dataDesc != null) {
						string temp = dataDesc;
						if (sw.dataType != CommandLineSwitchType.tripple) {
							dataDesc = ":";
						} else {
							dataDesc = null;
						}
						// "{{{0}}}" writes the name inside literal braces, giving ":{seconds}" or
						// "{+-}".
						dataDesc += string.Format("{{{0}}}", temp);
					}

					if (sw.shortName != '\0') {
						sb.AppendFormat("-{0}{1}", sw.shortName, dataDesc);
						// Cleared so the long form after the tab is printed without the
						// placeholder.
						dataDesc = null;
					}
					if (sw.shortName != '\0' && string.IsNullOrEmpty(sw.longName) == false) {
						sb.Append("\t");
					}
					if (string.IsNullOrEmpty(sw.longName) == false) {
						sb.AppendFormat("--{0}{1}", sw.longName, dataDesc);
					}
					sb.AppendFormat(": {0}", sw.description);
					sb.AppendLine();
					


				}
			}
			

			return sb.ToString();
		}
	}
}
