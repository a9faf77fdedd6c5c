/*
 * Builds the "Logicals" command level and fills it with the BUILD, LIST and DESTROY commands for
 * logical devices. The constructor creates each command object, passing it the shared
 * LogicalDevicesRegistry and whatever other registry it needs. It then reads each command's
 * property once and adds the resulting Cmd to the level, which is exposed through Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Class to wrap logical-operation commands.
    /// </summary>
    class LogicalActivityQueue
    {
        /// <summary>
        /// Created when the field is initialised, so it already exists when the constructor body
        /// adds commands to it.
        /// </summary>
        readonly CmdLevel logicalCmdsLevel = new CmdLevel(
            "Logicals",
            "Interact with logical devices.");

        /// <summary>
        /// Getter for the command this contains.
        /// </summary>
        internal CmdLevel Cmd
            => logicalCmdsLevel;

        /// <summary>
        /// All three commands receive the same registry, so devices built by BUILD are the ones
        /// LIST shows and DESTROY removes.
        /// </summary>
        internal LogicalActivityQueue(LogicalDevicesRegistry registry, PRIRORA.SolraLor.Domains.DomainsManager domainsManager, PRIRORA.SolraLor.Tagging.GlobalTagsRegistry tagsRegistry)
        {
            BuildLogicalCmd buildLogicalCmd = new BuildLogicalCmd(registry, domainsManager);
            logicalCmdsLevel.AddCmd(buildLogicalCmd.BuildLogicalCmdProperty);

            ListLogicalsCmd listLogicalsCmd = new ListLogicalsCmd(registry, tagsRegistry);
            logicalCmdsLevel.AddCmd(listLogicalsCmd.ListCmd);

            DestroyLogicalCmd destroyLogicalCmd = new DestroyLogicalCmd(registry);
            logicalCmdsLevel.AddCmd(destroyLogicalCmd.DestroyLogicalCmdProperty);
        }
    }
}
