using PRIRORA.Diagnostics.Reflection;
using PRIRORA.TempestUtils;

namespace TempestUtils
{
    /// <summary>
    /// Action to enumerate configurable properties of the <see cref="ProcessUtil"/>.
    /// </summary>
    /// <seealso cref="PRIRORA.CmdInterp.Cmd"/>
    internal sealed class ShowPropertiesCommand : ShowPublicStaticPropertiesCommand
    {
        /// <summary>
        /// Construct the show-properties delegate.
        /// </summary>
        public ShowPropertiesCommand() : base("Show", typeof(ProcessUtil))
        {}
    }
}
