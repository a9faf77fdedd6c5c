namespace DanteDotNet.Diagnostics
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Browsing;

    // MEF export as "command collection" such that does not expose its type.
    [Export(typeof(ICommand))]
    internal sealed class BrowsingCommands : ICommand
    {
        /// <summary>
        /// Built once in the constructor, so every AddToLevel call attaches the same "Browsing"
        /// level.
        /// </summary>
        private readonly CmdLevel commandLevel;

        [ImportingConstructor]
        // Import browsing commands, import each command's name and code.
        public BrowsingCommands([ImportMany] IEnumerable<Command> commands)
        {
            commandLevel = new CmdLevel("Browsing", "Browsing commands");
            // Each imported Command adds its Cmd; with no imports the level is still added, only
            // empty.
            foreach (Command command in commands)
            {
                commandLevel.AddCmd(command.Cmd);
            }
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(commandLevel);
        }
    }
}
