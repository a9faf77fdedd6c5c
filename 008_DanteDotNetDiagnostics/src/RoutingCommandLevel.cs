/*
 * Groups the routing diagnostics commands under one "Routing" command level and exports it through
 * MEF as an ICommand. The constructor builds the level with thirteen commands. AddToLevel then
 * attaches the whole level beneath whatever parent level the host supplies.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    internal sealed class RoutingCommandLevel : ICommand
    {
        public RoutingCommandLevel()
        {
            routingLevel = new CmdLevel("Routing", "Routing commands");
            // Each Cmd getter constructs a fresh Cmd, so every registration gets its own instance.
            routingLevel.AddCmd(new Project().Cmd);
            routingLevel.AddCmd(new PathContext().Cmd);
            routingLevel.AddCmd(new XmlFileCollection().Cmd);
            routingLevel.AddCmd(new SystemResetCommand().Cmd);
            routingLevel.AddCmd(new OpenLocalCommand().Cmd);
            routingLevel.AddCmd(new OpenRemoteCommand().Cmd);
            routingLevel.AddCmd(new PingCommand().Cmd);
            routingLevel.AddCmd(new RenameDeviceCommand().Cmd);
            routingLevel.AddCmd(new RequestsCommand().Cmd);
            routingLevel.AddCmd(new SetSampleRateCommand().Cmd);
            routingLevel.AddCmd(new SubscribeCommand().Cmd);
            routingLevel.AddCmd(new ProjectConverter().Cmd);
            routingLevel.AddCmd(new StatsCommand().Cmd);
        }

        /// <summary>
        /// Explicit interface implementation, so this method can only be reached through an
        /// ICommand reference.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel parentLevel)
        {
            parentLevel.AddCmd(routingLevel);
        }

        private readonly CmdLevel routingLevel;
    }
}
