using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Diagnostics
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class CmdLevelProvider
    {
        /// <summary>
        /// Created once in the static constructor, so the SOLRALOR level is added to the interpreter
        /// only once per process, however many exports exist.
        /// </summary>
        private static readonly CmdLevel level;

        static CmdLevelProvider()
        {
            level = new CmdLevel("SOLRALOR", "Commands related to SolraLor.");

            Singleton<Interp>.Instance.AddCmd(level);
        }

        public CmdLevel CmdLevel
        {
            get
            {
                return level;
            }
        }
    }
}
