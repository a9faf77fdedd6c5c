using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CmdInterp;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// The values the user typed for a command's declared arguments, asked for by argument name.
    /// Each getter returns false when the argument was not given or its text does not parse.
    /// </summary>
    public class UserArgumentValues
    {
        private readonly Argument[] arguments;
        private readonly Dictionary<string, string> positionalValues;

        /// <summary>
        /// The switches given, one line per "-" group as <see cref="SwitchLines"/> reads them: "av" for
        /// "-av", "n value" for "-n value".
        /// </summary>
        private readonly List<string> switchLines;

        private UserArgumentValues(Argument[] arguments, Dictionary<string, string> positionalValues, List<string> switchLines)
        {
            this.arguments = arguments;
            this.positionalValues = positionalValues;
            this.switchLines = switchLines;
        }

        /// <summary>
        /// Reads <paramref name="tokens"/> against <paramref name="arguments"/>: "-x" tokens are
        /// switches (a switch with a value takes the next token), the others fill the positional
        /// arguments in order, the last of them taking any extra tokens. Null, with the reason in
        /// <paramref name="error"/>, for an unknown switch, a switch without its value, a missing
        /// mandatory argument or a value for a command that takes none.
        /// </summary>
        internal static UserArgumentValues Parse(Argument[] arguments, List<CommandLine.Token> tokens, out string error)
        {
            error = null;
            var switchLines = new List<string>();
            var texts = new List<string>();
            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.Quoted || token.Text.Length < 2 || token.Text[0] != '-' || !char.IsLetter(token.Text[1]))
                {
                    texts.Add(token.Text);
                    continue;
                }
                string letters = token.Text.Substring(1);
                foreach (char letter in letters)
                {
                    var arg = arguments.FirstOrDefault(a => a.Letter == letter);
                    if (arg == null)
                    {
                        error = "Unknown switch -" + letter;
                        return null;
                    }
                    if (arg is SwitchValueArgument && (letters.Length > 1 || i + 1 == tokens.Count))
                    {
                        error = "Switch -" + letter + " needs a value";
                        return null;
                    }
                }
                switchLines.Add(letters.Length == 1 && arguments.First(a => a.Letter == letters[0]) is SwitchValueArgument
                    ? letters + " " + tokens[++i].Text
                    : letters);
            }

            var positional = arguments.Where(a => a.Letter == '\0').ToArray();
            if (positional.Length == 0 && texts.Count > 0)
            {
                error = "Unexpected argument '" + texts[0] + "'";
                return null;
            }
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int k = 0; k < positional.Length; k++)
            {
                if (k < texts.Count)
                {
                    values[positional[k].Name] = k == positional.Length - 1 ? string.Join(" ", texts.Skip(k)) : texts[k];
                }
                else if (positional[k] is MandatoryArgument)
                {
                    error = "Missing argument " + positional[k].Usage;
                    return null;
                }
            }
            return new UserArgumentValues(arguments, values, switchLines);
        }

        /// <summary>Whether the argument or switch was given.</summary>
        public bool ArgumentIsPresent(string argumentName)
        {
            if (positionalValues.ContainsKey(argumentName))
            {
                return true;
            }
            var arg = FindSwitch(argumentName);
            return arg != null && switchLines.HasSwitch(arg.Letter);
        }

        /// <summary>The text given for a positional argument or a switch with a value.</summary>
        public bool GetValueForArgument(string argumentName, out string value)
        {
            if (positionalValues.TryGetValue(argumentName, out value))
            {
                return true;
            }
            var arg = FindSwitch(argumentName);
            if (arg is SwitchValueArgument)
            {
                return switchLines.TryGetSwitchValue(arg.Letter, out value);
            }
            value = null;
            return false;
        }

        /// <summary>The value as a member of <typeparamref name="TEnum"/>, by name ignoring case.</summary>
        public bool GetEnumValueForArgument<TEnum>(string argumentName, out TEnum value)
            where TEnum : struct
        {
            value = default(TEnum);
            return GetValueForArgument(argumentName, out string text) && Enum.TryParse(text, true, out value);
        }

        public bool GetInt32ValueForArgument(string argumentName, out int value)
        {
            value = 0;
            return GetValueForArgument(argumentName, out string text)
                && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool GetUshortValueForArgument(string argumentName, out ushort value)
        {
            value = 0;
            return GetValueForArgument(argumentName, out string text)
                && ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool GetUInt32ValueForArgument(string argumentName, out uint value)
        {
            value = 0;
            return GetValueForArgument(argumentName, out string text)
                && uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool GetDoubleValueForArgument(string argumentName, out double value)
        {
            value = 0;
            return GetValueForArgument(argumentName, out string text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>The value as a boolean: true/false, on/off, yes/no or 1/0.</summary>
        public bool GetBoolValueForArgument(string argumentName, out bool value)
        {
            value = false;
            return GetValueForArgument(argumentName, out string text) && Interp.TryParseBoolean(text, out value);
        }

        private Argument FindSwitch(string argumentName)
        {
            return arguments.FirstOrDefault(a => a.Letter != '\0' && string.Equals(a.Name, argumentName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
