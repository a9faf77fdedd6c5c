/*
 * Extension methods that read switch lines of two shapes: a group line whose characters are each a
 * flag, such as "abc", and a value line of letter, space, value, such as "o out.txt"; HasSwitch
 * checks both shapes, TryGetSwitchValue only value lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;


namespace CmdInterp
{
    internal static class SwitchLines
    {
        internal static IEnumerable<string> SwitchGroups(this IEnumerable<string> switchLines)
        {
            return switchLines.Where(line => line.Length < 2 || line[1] != ' ');
        }

        internal static IEnumerable<string> ValueLines(this IEnumerable<string> switchLines)
        {
            // A two-character line such as "o " passes neither filter, so it is neither flag nor
            // value.
            return switchLines.Where(line => line.Length > 2 && line[1] == ' ');
        }

        internal static bool HasSwitch(this IEnumerable<string> switchLines, char letter)
        {
            // Materializing once means the source is enumerated a single time for both checks.
            string[] rows = switchLines.ToArray();
            return SwitchGroups(rows).Any(line => line.Any(IsLetter(letter)))
                || ValueLines(rows).Any(line => line[0] == letter);

            Func<char, bool>
            IsLetter(char target)
            {
                return target.Equals;
            }
        }

        internal static bool TryGetSwitchValue(this IEnumerable<string> switchLines, char letter, out string value)
        {
            string[] lines = switchLines.ValueLines().Where(line => line[0] == letter).ToArray();
            if (lines.Length == 0)
            {
                value = null;
                return false;
            }

            // Only the first matching line counts; "o  out.txt " yields "out.txt".
            value = lines[0].Substring(2).Trim();
            return true;
        }
    }
}
