namespace TempestUtils
{
    using PRIRORA.Diagnostics.Platform.Reflection;
    using PRIRORA.TempestUtils;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Command to show all global settings in the ProcessUtil shell.  Command name is "Show".
    /// </summary>
    internal sealed class PluginContext : ShowPublicStaticPropertiesCommand
    {
        /// <summary>
        /// Create an instance of this command.
        /// </summary>
        public PluginContext()
            : base("Show", typeof(ProcessUtil))
        {
        }
    }
}
