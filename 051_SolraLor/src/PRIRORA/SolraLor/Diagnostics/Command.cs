/*
 * Abstract base for diagnostic commands: each subclass supplies its Cmd, and the two strings
 * describe the accepted domain and host argument formats.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.Diagnostics
{
    public abstract class Command
    {
        public const string DomainFormatHelpString = "(dot-separated, numerical address OR domain name)";
        public const string HostFormatHelpString = "(numerical Host ID OR a name string)";

        public abstract CmdBase Cmd { get; }
    }
}
