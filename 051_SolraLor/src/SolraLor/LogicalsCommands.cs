namespace SolraLor
{
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor.Diagnostics;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    /// A generic command set.
    /// Encapsulates the behaviour of 'Logicals' emulator level.
    /// </summary>
    internal class LogicalsCommands
    {
        /// <summary>
        /// One level object per instance; the constructor registers all commands into it, so Cmd
        /// always returns the populated level.
        /// </summary>
        private readonly CmdLevel level
            = new CmdLevel("Logicals", "Interact with logical devices.");

        internal LogicalsCommands(
            LogicalDevicesRegistry logicalDevices,
            DomainsManager domainsManager,
            GlobalTagsRegistry tagsRegistry)
        {
            // Each command helper is built from the shared registries and only its command object
            // is kept by the level.
            DirectorySettingsDriveConverter gets =
                new DirectorySettingsDriveConverter(logicalDevices, domainsManager);
            // The result of AddCmd is discarded; registration order here fixes the order commands
            // are added to the level.
            _ = Cmd.AddCmd(gets.SortVector);
            ListLogicalsCommand list =
                new ListLogicalsCommand(
                    logicalDevices, tagsRegistry);
            _ = Cmd.AddCmd(list.Command);
            ServerConverterDriveConverter set =
                new ServerConverterDriveConverter(logicalDevices);
            _ = Cmd.AddCmd(set.CheckComponent);
        }

        /// <summary>
        /// Gets level of the emulator with the set of desired commands.
        /// </summary>
        internal CmdLevel Cmd => this.level;
    }
}
