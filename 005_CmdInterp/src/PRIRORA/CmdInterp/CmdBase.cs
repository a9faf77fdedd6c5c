using System;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A name the interpreter knows at a level: a command (<see cref="Cmd"/>) or a level of
    /// further names (<see cref="CmdLevel"/>).
    /// </summary>
    public abstract class CmdBase
    {
        /// <summary>Nothing matched.</summary>
        internal const int NoMatch = 0;

        protected CmdBase(string name, string description)
        {
            Name = name;
            Description = description ?? string.Empty;
        }

        /// <summary>
        /// The name as registered. Its leading capitals ("ASSigner") are the shortest abbreviation
        /// accepted; a name with no lowercase letter, or none in capitals, must be typed in full.
        /// </summary>
        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// How well <paramref name="token"/> names this entry, ignoring case: 3 the whole name,
        /// 2 exactly the abbreviation, 1 a longer start of the name, else <see cref="NoMatch"/>.
        /// </summary>
        internal int MatchRank(string token)
        {
            if (string.Equals(token, Name, StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }
            int shortest = 0;
            while (shortest < Name.Length && !char.IsLower(Name[shortest]))
            {
                shortest++;
            }
            if (shortest == 0 || shortest == Name.Length || token.Length < shortest
                || !Name.StartsWith(token, StringComparison.OrdinalIgnoreCase))
            {
                return NoMatch;
            }
            return token.Length == shortest ? 2 : 1;
        }
    }
}
