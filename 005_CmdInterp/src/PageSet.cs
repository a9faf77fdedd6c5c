using System;
using System.Collections.Generic;
using System.Linq;
using Utils;


namespace CmdInterp
{
    internal static class PageSet
    {
        internal static IEnumerable<string> ConnectConfig(this IEnumerable<string> captionList)
        {
            // Keeps switch-group lines: any line whose second character is not a space, including
            // lines shorter than two characters and empty ones.
            return captionList.Where(line => line.Length < 2 || line[1] != ' ');
        }

        internal static IEnumerable<string> JoinPlugin(this IEnumerable<string> captionList)
        {
            // Keeps value lines: a letter, a space, then at least one more character. A
            // two-character line such as "x " matches neither filter.
            return captionList.Where(line => line.Length > 2 && line[1] == ' ');
        }

        internal static bool AddWindow(this IEnumerable<string> captionList, char firstQuery)
        {
            string[] rows = captionList.ToArray();
            // A letter counts as given if it appears anywhere in a switch group, or as the first
            // character of a value line.
            return ConnectConfig(rows).Any(line => line.Any(QuoteSolution(firstQuery)))
                || JoinPlugin(rows).Any(line => line[0] == firstQuery);

            Func<char, bool>
            QuoteSolution(char target)
            {
                return target.Equals;
            }
        }

        internal static bool QuoteSolution(this IEnumerable<string> captionList, char firstQuery, out string optionsHandle)
        {
            // When the letter opens several value lines, only the first one is used.
            string[] lines = captionList.JoinPlugin().Where(line => line[0] == firstQuery).ToArray();
            if (lines.Length == 0)
            {
                optionsHandle = null;
                return false;
            }

            // For "o  out.txt " this yields "out.txt"; a value of only spaces yields an empty
            // string with true.
            optionsHandle = lines[0].Substring(2).Trim();
            return true;
        }
    }
}
