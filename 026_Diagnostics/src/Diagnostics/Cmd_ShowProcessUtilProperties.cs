/*
 * Passes the command name "Show" and the ProcessUtil type to its ShowPublicStaticPropertiesCommand
 * base, adding no behaviour of its own.
 */
using PRIRORA.Diagnostics.Reflection;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    internal sealed class Cmd_ShowProcessUtilProperties : ShowPublicStaticPropertiesCommand
    {
        public Cmd_ShowProcessUtilProperties() : base("Show", typeof(ProcessUtil))
        {
        }
    }
}
