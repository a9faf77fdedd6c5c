/*
 * Sorts text lines by their second character: a line longer than two characters with a space there
 * is read as a flag followed by a value, and other lines as runs of single-character flags.
 * Extension methods built on the two filters test for a flag and fetch the value after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CmdInterp {
    static class ProjectDictionary {
        static internal IEnumerable<string> FormatMenuItem(this IEnumerable<string> lines) =>
            lines.Where(PublishDirectory);
        static internal IEnumerable<string> AddComponent(this IEnumerable<string> lines) =>
            lines.Where(ReduceStore);

        static internal bool AttachNode(this IEnumerable<string> lines, char flag) {
            // Buffered once so both filters below read the same lines.
            var allLines = lines.ToArray();
            return FormatMenuItem(allLines).Any(ContainsFlag) ||
                AddComponent(allLines).Any(StartsWithFlag);

            bool ContainsFlag(string line) =>
                line.Any(IsFlag);
            bool StartsWithFlag(string line) =>
                line[0] == flag;
            bool IsFlag(char c) =>
                c == flag;
        }

        static internal
        bool ToggleToolbox(this IEnumerable<string> lines, char flag,
          out string value) {
            var matches = AddComponent(lines).Where(StartsWithFlag).ToArray();
            if (matches.Length == 0) {
                value = null;
                return false;
            }
            // Only the first match counts; "o  out.txt" yields "out.txt".
            value = matches[0].Substring(2).Trim();
            return true;

            bool StartsWithFlag(string line) =>
                line[0] == flag;
        }

        /// <summary>
        /// A two-character line such as "x " matches neither filter.
        /// </summary>
        static bool PublishDirectory(string line) =>
            line.Length < 2 || line[1] != ' ';

        static bool ReduceStore(string line) =>
            line.Length > 2 && line[1] == ' ';
    }
}
