using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.CmdInterp
{
    /// <summary>
    /// A level of commands: typing its name enters it, and typing its name followed by a command
    /// runs that command directly.
    /// </summary>
    public class CmdLevel : CmdBase
    {
        private readonly List<CmdBase> cmds = new List<CmdBase>();

        public CmdLevel(string name, string description)
            : base(name, description)
        {
        }

        /// <summary>Adds a command or a sub-level; the same name may be added more than once.</summary>
        public CmdLevel AddCmd(CmdBase cmd)
        {
            lock (cmds)
            {
                cmds.Add(cmd);
            }
            return this;
        }

        public void RemoveCmd(CmdBase cmd)
        {
            lock (cmds)
            {
                cmds.Remove(cmd);
            }
        }

        /// <summary>
        /// The entry <paramref name="token"/> names best (see <see cref="CmdBase.MatchRank"/>); of
        /// equally good matches the first added wins. Null when nothing matches.
        /// </summary>
        internal CmdBase Find(string token)
        {
            CmdBase best = null;
            int bestRank = NoMatch;
            foreach (var cmd in Snapshot())
            {
                int rank = cmd.MatchRank(token);
                if (rank > bestRank)
                {
                    best = cmd;
                    bestRank = rank;
                }
            }
            return best;
        }

        /// <summary>The sub-level with exactly this name (ignoring case), or null.</summary>
        internal CmdLevel FindLevel(string name)
        {
            return Snapshot().OfType<CmdLevel>().FirstOrDefault(level => level.MatchRank(name) == 3);
        }

        /// <summary>Lists the level's entries; sub-levels end in '>'.</summary>
        internal void WriteHelp(TextWriter output)
        {
            foreach (var cmd in Snapshot())
            {
                output.WriteLine("  {0,-24} {1}", cmd is CmdLevel ? cmd.Name + ">" : cmd.Name, cmd.Description);
            }
        }

        private CmdBase[] Snapshot()
        {
            lock (cmds)
            {
                return cmds.ToArray();
            }
        }
    }
}
