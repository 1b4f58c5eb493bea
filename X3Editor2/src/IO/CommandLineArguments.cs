/*
 * Describes the switches and positional arguments a command line may take, and holds what was
 * received. A switch definition has a long name, a short name ('\0' when absent), a value type and
 * help text; a received switch pairs a definition with its raw value, checked when it is created.
 * ReceivedCommandLineArguments gathers the received switches, found by long name, and the plain
 * arguments, and problems surface as CommandLineException with a formatted message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GALRALIX.IO
{
    class CommandLineException : Exception
    {
        public CommandLineException(string message)
            : base(message)
        {
        }

        public static CommandLineException Create(string format, params object[] args)
        {
            return new CommandLineException(string.Format(format, args));
        }
    }

    class CommandLineSwitchDefinition
    {
        public string longName;
        public char shortName;
        public CommandLineSwitchType dataType;
        public string description;
        /// <summary>
        /// No constructor sets this field, so it stays null unless assigned afterwards.
        /// </summary>
        public string dataName;

        public CommandLineSwitchDefinition(string longName, CommandLineSwitchType dataType, string description)
            : this(longName, '\0', dataType, description)
        {
        }

        public CommandLineSwitchDefinition(string longName, char shortName, CommandLineSwitchType dataType, string description)
        {
            this.longName = longName;
            this.shortName = shortName;
            this.dataType = dataType;
            this.description = description;
        }
    }

    class CommandLineArgumentDefinition
    {
        public string name;
        public bool mandatory;
        /// <summary>
        /// The constructor leaves this false.
        /// </summary>
        public bool repeatable;

        public CommandLineArgumentDefinition(string name, bool mandatory)
        {
            this.name = name;
            this.mandatory = mandatory;
        }
    }

    class ReceivedCommandLineSwitch
    {
        public CommandLineSwitchDefinition definition { get; private set; }
        public string value { get; private set; }

        /// <summary>
        /// Creates a received switch; a number or text switch must get its value.
        /// </summary>
        public static ReceivedCommandLineSwitch Create(CommandLineSwitchDefinition def, string value)
        {
            // Error messages use the long name, or the short name when the long name is null or
            // empty.
            var name = string.IsNullOrEmpty(def.longName) ? def.shortName.ToString() : def.longName;
            // Only number and text switches need a value; a switch of any other type may arrive
            // with a null value.
            if ((def.dataType == CommandLineSwitchType.number || def.dataType == CommandLineSwitchType.text) && value == null)
                throw CommandLineException.Create("Switch '{0}' requires a value.", name);
            int number;
            // The value is parsed with the invariant culture and an optional sign, so "-5" passes
            // while "1,000" and "12abc" are rejected.
            if (def.dataType == CommandLineSwitchType.number && !int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                throw CommandLineException.Create("Switch '{0}' requires a number, not '{1}'.", name, value);
            return new ReceivedCommandLineSwitch { definition = def, value = value };
        }

        /// <summary>
        /// Returns the value as a number; a switch given without value (binary) counts as 1.
        /// </summary>
        public int GetAsInt()
        {
            // Number switches were validated in Create, so parsing succeeds for them; a text
            // switch whose value is not an integer makes int.Parse throw.
            return value == null ? 1 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    class ReceivedCommandLineArguments
    {
        public class ReceivedSwitchList : List<ReceivedCommandLineSwitch>
        {
            /// <summary>
            /// Finds a received switch by the long name of its definition (also when given by its short name).
            /// </summary>
            public ReceivedCommandLineSwitch Find(string longName)
            {
                // Returns the first match, or null when no received switch has that long name.
                return this.FirstOrDefault(i => i.definition.longName == longName);
            }

            public ReceivedCommandLineSwitch this[string longName]
            {
                // A missing switch gives null rather than an exception.
                get { return Find(longName); }
            }
        }

        public ReceivedSwitchList switches = new ReceivedSwitchList();
        public List<string> arguments = new List<string>();
    }
}
