/*
 * Turns a raw command line into received switches and plain arguments, following a declared set of
 * switch and argument definitions, and renders the same definitions as usage text. Parse splits
 * the string into tokens, with double quotes grouping spaces. ParseTokens then skips the first
 * token and sends every token with a switch prefix through AddSwitch, which resolves each name
 * against the declared switches and checks its value; all other tokens are collected as arguments.
 * Problems are raised as CommandLineException. CmdLineTest builds a sample definition and shows
 * its usage text, prefixed by any parse error, in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace GALRALIX.IO
{
    class CommandLineDefinition
    {
        #region Settings

        /// <summary>
        /// Switch definitions searchable by long or short name; each lookup returns the first
        /// match, so a duplicate name later in the list is never reached.
        /// </summary>
        public class CommandLineSwitchList : List<CommandLineSwitchDefinition>
        {
            /// <summary>
            /// Hides List.Add so the added definition is returned and the caller can keep
            /// configuring it, as Test does when it sets dataName.
            /// </summary>
            public CommandLineSwitchDefinition Add(CommandLineSwitchDefinition sw)
            {
                base.Add(sw);
                return sw;
            }

            public CommandLineSwitchDefinition Find(string longName)
            {
                return this.FirstOrDefault(i => i.longName == longName);
            }

            public CommandLineSwitchDefinition Find(char shortName)
            {
                return this.FirstOrDefault(i => i.shortName == shortName);
            }
        }

        /// <summary>
        /// When true, Parse throws if no switch at all was given, and the usage line wraps switches
        /// in angle brackets instead of square ones.
        /// </summary>
        public bool switchesAreMandatory
        {
            get;
            set;
        }

        public CommandLineSwitchList switches = new CommandLineSwitchList();
        public List<CommandLineArgumentDefinition> arguments = new List<CommandLineArgumentDefinition>();

        #endregion

        public ReceivedCommandLineArguments Parse()
        {
            return Parse(Environment.CommandLine);
        }

        /// <summary>
        /// A space is appended because ParseCmdLine emits a token only when it meets a separator,
        /// so without it the last token would be lost. The mandatory-switch check runs after all
        /// tokens are handled, so an unknown or malformed switch is reported first.
        /// </summary>
        public ReceivedCommandLineArguments Parse(string cmdline)
        {
            var args = new ReceivedCommandLineArguments();

            var tokens = ParseCmdLine(cmdline + ' ');
            ParseTokens(tokens, args);

            if (switchesAreMandatory && args.switches.Count == 0)
                throw CommandLineException.Create("No switch was specified.");

            return args;
        }

        /// <summary>
        /// Splits on unquoted spaces and on every double quote. A quote both ends the current token
        /// and toggles quoting; empty pieces are dropped and the quotes themselves are never kept.
        /// Example: app.exe -w:5 "my file" plus the added space gives app.exe, -w:5 and my file.
        /// </summary>
        List<string> ParseCmdLine(string cmdline)
        {
            var tokens = new List<string>();
            int tokenStart = 0;
            bool quotes = false;
            for (int i = 0; i < cmdline.Length; i++)
            {
                var ch = cmdline[i];
                bool isQuote = false;
                if (ch == '"')
                {
                    isQuote = true;
                    quotes = !quotes;
                }
                // && binds tighter than ||, so a quote always cuts a token, while a space cuts
                // only outside quotes.
                if (!quotes && ch == ' ' || isQuote)
                {
                    var tokenLen = i - tokenStart;
                    if (tokenLen > 0)
                    {
                        var tokenCopy = cmdline.Substring(tokenStart, i - tokenStart);
                        tokens.Add(tokenCopy);
                    }
                    tokenStart = i + 1;
                }
            }
            return tokens;
        }

        void ParseTokens(List<string> tokens, ReceivedCommandLineArguments args)
        {
            // Starts at 1 because the first token of the process command line is the executable
            // path.
            for (int i = 1; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.Length == 0)
                    continue;
                // A slash counts as a switch prefix only where the directory separator is a
                // backslash, so on systems with forward-slash paths an absolute path stays a plain
                // argument.
                if (token[0] == '-' || (token[0] == '/' && Path.DirectorySeparatorChar == '\\'))
                {
                    // The value follows the first ':' or '='. When the separator ends the token,
                    // the next token is taken as the value and consumed, so both -w: 5 and -w:5
                    // give the value 5.
                    var opos = token.IndexOfAny(new char[] { ':', '=' });
                    string val = null;
                    if (opos == -1)
                        opos = token.Length;
                    else if (opos == token.Length - 1)
                    {
                        i++;
                        val = tokens[i];
                    }
                    else
                        val = token.Substring(opos + 1);
                    var name = token.Substring(0, opos);
                    // A double dash means a single long name. A trailing + or - is stripped from
                    // the name but still passed as the modifier; any other last character is
                    // passed as well, and AddSwitch ignores it.
                    if (name.Length > 1 && name[0] == '-' && name[1] == '-') // long name!
                    {
                        name = name.Substring(2);
                        var suffix = name[name.Length - 1];
                        if (suffix == '+' || suffix == '-')
                            name = name.Substring(0, name.Length - 1);
                        AddSwitch(args, name, '\0', val, suffix);
                    }
                    else
                    {
                        // A single dash may bundle short switches. Each character becomes a
                        // switch, and a + or - right after one is taken as its modifier and
                        // skipped. A value after the separator is given to every switch in the
                        // bundle. Example: -ab+ gives a with no modifier and b with +.
                        name = name.Substring(1);
                        for (int j = 0; j < name.Length; j++)
                        {
                            var ch = name[j];
                            char suffix;
                            if (j < name.Length - 1)
                            {
                                suffix = name[j + 1];
                                if (suffix == '+' || suffix == '-')
                                    j++;
                            }
                            else suffix = '\0';
                            AddSwitch(args, null, ch, val, suffix);
                        }
                    }
                }
                else
                {
                    args.arguments.Add(token);
                }
            }
        }

        /// <summary>
        /// Resolves the switch by its long name when one is given, otherwise by its short
        /// character, then checks the value against the declared type. Tripple switches accept only
        /// a + or - modifier, binary ones accept neither a value nor a modifier, and + or - on any
        /// other type is rejected. A modifier is stored as the value "1" for + and "-1" for -; a
        /// tripple switch given bare keeps a null value.
        /// </summary>
        void AddSwitch(ReceivedCommandLineArguments args, string longName, char shortName, string val, char ch)
        {
            // Used only to name the switch in error messages.
            var name = string.IsNullOrEmpty(longName) ? shortName.ToString() : longName;
            CommandLineSwitchDefinition d;
            if (string.IsNullOrEmpty(longName))
                d = switches.Find(shortName);
            else
                d = switches.Find(longName);
            if (d == null)
                throw CommandLineException.Create("Unknown switch '{0}'.", name);
            if (d.dataType == CommandLineSwitchType.tripple && val != null)
                throw CommandLineException.Create("Only + and - are valid modifiers for switch '{0}'.", name);
            if (d.dataType == CommandLineSwitchType.binary && val != null)
                throw CommandLineException.Create("No modifiers are allowed for switch '{0}'.", name);
            if (d.dataType != CommandLineSwitchType.tripple && (ch == '+' || ch == '-'))
                throw CommandLineException.Create("'{0}' modifier not allowed on switch '{1}'.", ch, name);
            if (ch == '+')
                val = "1";
            else if (ch == '-')
                val = "-1";
            args.switches.Add(ReceivedCommandLineSwitch.Create(d, val));
        }

        /// <summary>
        /// Builds a usage line, then one line per switch. Angle brackets mark mandatory items and
        /// square brackets optional ones; a repeatable argument gets an extra outer pair and a
        /// trailing ellipsis.
        /// </summary>
        public string GetSwitchDescription()
        {
            var builder = new StringBuilder();

            builder.Append("Usage: ");
            var self = Path.GetFileName(Application.ExecutablePath);
            if (self.IndexOf(' ') >= 0)
                builder.AppendFormat("\"{0}\"", self);
            else
                builder.Append(self);
            if (switches.Count > 0)
            {
                builder.Append(' ');
                builder.Append(switchesAreMandatory ? '<' : '[');
                builder.Append("switches");
                builder.Append(switchesAreMandatory ? '>' : ']');
            }
            if (arguments.Count > 0)
            {
                foreach (var arg in arguments)
                {
                    builder.Append(' ');
                    if (arg.repeatable)
                        builder.Append(arg.mandatory ? '<' : '[');
                    builder.Append(arg.mandatory || arg.repeatable ? '<' : '[');
                    builder.Append(arg.name);
                    builder.Append(arg.mandatory || arg.repeatable ? '>' : ']');
                    if (arg.repeatable)
                    {
                        builder.Append("...");
                        builder.Append(arg.mandatory ? '>' : ']');
                    }
                }
            }

            if (switches.Count > 0)
            {
                builder.AppendLine();
                builder.AppendLine();
                builder.AppendLine("Switches:");
                foreach (var sw in switches)
                {
                    string suffix = null;
                    // Number and text switches show ':' plus the data name in braces, falling back
                    // to number or text when no name is set. Tripple switches show {+-}, and
                    // binary switches get no suffix. With Test's wait switch this yields
                    // :{seconds}.
                    switch (sw.dataType)
                    {
                        case CommandLineSwitchType.number:
                            suffix = string.IsNullOrEmpty(sw.dataName) ? "number" : sw.dataName;
                            break;
                        case CommandLineSwitchType.text:
                            suffix = string.IsNullOrEmpty(sw.dataName) ? "text" : sw.dataName;
                            break;
                        case CommandLineSwitchType.tripple:
                            suffix = "+-";
                            break;
                    }
                    if (suffix != null)
                    {
                        var suffix_n = suffix;
                        if (sw.dataType != CommandLineSwitchType.tripple)
                            suffix = ":";
                        else
                            suffix = null;
                        suffix += string.Format("{{{0}}}", suffix_n);
                    }
                    // The suffix is printed only with the short form and then cleared, so when
                    // both forms exist the long form after the tab appears bare. Test's wait
                    // switch prints -w:{seconds}, a tab, --wait, then the description.
                    if (sw.shortName != '\0')
                    {
                        builder.AppendFormat("-{0}{1}", sw.shortName, suffix);
                        suffix = null;
                    }
                    if (sw.shortName != '\0' && !string.IsNullOrEmpty(sw.longName))
                        builder.Append("\t");
                    if (!string.IsNullOrEmpty(sw.longName))
                    {
                        builder.AppendFormat("--{0}{1}", sw.longName, suffix);
                    }
                    builder.AppendFormat(": {0}", sw.description);
                    builder.AppendLine();
                }
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Defines profile, wait and help switches and a file argument, parses the current process
    /// command line, reads help and wait through GetAsInt, and shows the usage text with any parse
    /// error in front.
    /// </summary>
    class CmdLineTest
    {
        public static void Test()
        {
            var def = new CommandLineDefinition();
            var sw = def.switches.Add(new CommandLineSwitchDefinition("profile", CommandLineSwitchType.text, "Game profile name to load at startup."));
            sw.dataName = "profile name";
            sw = def.switches.Add(new CommandLineSwitchDefinition("wait", 'w', CommandLineSwitchType.number, "Number of seconds to wait before the program continues its execution."));
            sw.dataName = "seconds";
            sw = def.switches.Add(new CommandLineSwitchDefinition("help", '?', CommandLineSwitchType.binary, "Displays this help."));
            def.arguments.Add(new CommandLineArgumentDefinition("file", true));
            ReceivedCommandLineArguments result = null;
            string error = null;
            try
            {
                // Any exception from parsing, including an unknown switch, is kept as text and
                // shown above the usage.
                result = def.Parse();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            if (result != null)
            {
                var rs = result.switches.Find("help");
                if (rs != null)
                    rs.GetAsInt();
                rs = result.switches.Find("wait");
                if (rs != null)
                    rs.GetAsInt();
            }
            string msg = def.GetSwitchDescription();
            if (error != null)
                msg = error + "\n\n" + msg;
            MessageBox.Show(msg);
        }
    }
}
