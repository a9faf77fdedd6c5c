using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Registers the routing commands.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class DanteRoutingCommands : ICommand
    {
        private readonly CmdLevel cmdLevel;

        /// <summary>
        /// Builds a single "Routing" level holding every routing command; a new command only
        /// becomes reachable once it is added here.
        /// </summary>
        public DanteRoutingCommands()
        {
            cmdLevel = new CmdLevel("Routing", "Routing commands");

            cmdLevel.AddCmd(new MethodOptions().Cmd);
            cmdLevel.AddCmd(new ActivityFactory().Cmd);
            cmdLevel.AddCmd(new DriveFactory().Cmd);
            cmdLevel.AddCmd(new ProjectInfo().Cmd);
            cmdLevel.AddCmd(new DatabaseLayout().Cmd);
            cmdLevel.AddCmd(new PcitureFactory().Cmd);
            cmdLevel.AddCmd(new SymbolStack().Cmd);
            cmdLevel.AddCmd(new ControlQueue().Cmd);
            cmdLevel.AddCmd(new StoreSet().Cmd);
            cmdLevel.AddCmd(new TextFileContext().Cmd);
            cmdLevel.AddCmd(new OutlineConverter().Cmd);
            cmdLevel.AddCmd(new EmulatorTree().Cmd);
            cmdLevel.AddCmd(new ProcessDictionary().Cmd);
            cmdLevel.AddCmd(new DiskSite().Cmd);
            cmdLevel.AddCmd(new StubTable().Cmd);
            cmdLevel.AddCmd(new SelectionOptions().Cmd);
        }

        /// <summary>
        /// Found through its MEF export and called to attach the routing level beneath the given
        /// container.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel container)
        {
            container.AddCmd(cmdLevel);
        }
    }
}
