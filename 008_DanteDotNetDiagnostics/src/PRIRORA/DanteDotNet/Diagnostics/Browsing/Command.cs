/*
 * Base for browsing commands; each subclass supplies the Cmd definition that gets registered.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{
    public abstract class Command
    {
        public abstract Cmd Cmd { get; }
    }
}
