/*
 * Builds a "Show" command from ShowPublicStaticPropertiesCommand, pointed at the ProcessUtil type.
 */
using PRIRORA.Diagnostics.Platform.Reflection;
using PRIRORA.TempestUtils;


namespace TempestUtils {
    internal sealed class NodeAttribute : ShowPublicStaticPropertiesCommand {
        public NodeAttribute() : base("Show", typeof(ProcessUtil)) { }
    }
}
