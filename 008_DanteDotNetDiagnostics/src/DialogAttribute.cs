/*
 * Builds a Conmon command level that groups the diagnostic ConMon commands and is exported through
 * MEF as an ICommand. The constructor fills the level once per instance, and AddToLevel nests that
 * level under whichever parent level the host passes in.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    internal class DialogAttribute : ICommand
    {
        private readonly CmdLevel conMonLevel;

        private DialogAttribute()
        {
            conMonLevel = new CmdLevel(@"Conmon", @"ConMon commands");
            // Each command object is created only to read its Cmd, and the level keeps just the
            // returned command.
            conMonLevel.AddCmd(new OptionsEditor().Cmd);
            conMonLevel.AddCmd(new ConditionCollection().Cmd);
            conMonLevel.AddCmd(new StreamStack().Cmd);
            conMonLevel.AddCmd(new AspectType().Cmd);
            conMonLevel.AddCmd(new AssistantToken().Cmd);
            conMonLevel.AddCmd(new PathProvider().Cmd);
            conMonLevel.AddCmd(new DatabaseAttribute().Cmd);
            conMonLevel.AddCmd(new NetworkLoader().Cmd);
            conMonLevel.AddCmd(new DockingPaneList().Cmd);
            conMonLevel.AddCmd(new RegistryInvoker().Cmd);
            conMonLevel.AddCmd(new ToolbarHelper().Cmd);
        }

        void ICommand.AddToLevel(CmdLevel level) {
            level.AddCmd(conMonLevel);
        }
    }
}
