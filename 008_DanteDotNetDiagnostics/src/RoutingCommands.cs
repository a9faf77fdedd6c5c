/*
 * Exported through MEF as an ICommand. Its constructor builds a "Routing" command level that holds
 * all the routing diagnostic commands. AddToLevel then nests that finished level as one entry
 * under whatever level the host passes in. Each command object is created only to read its Cmd
 * property, and only the resulting Cmd is kept in the level.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Component providing routing diagnostics extension commands to the commandline.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class RoutingCommands : ICommand
    {
        /// <summary>
        /// Built once in the constructor and reused on every AddToLevel call.
        /// </summary>
        private readonly CmdLevel routingLevel;

        public RoutingCommands()
        {
            routingLevel = new CmdLevel("Routing", "Routing commands");
            // Each command instance is used only for its Cmd property and is not stored
            // afterwards.
            CmdBase contextProviderCmd = new ContextProvider().Cmd;
            routingLevel.AddCmd(contextProviderCmd);
            CmdBase resourceScopeCmd = new ResourceScope().Cmd;
            routingLevel.AddCmd(resourceScopeCmd);
            CmdBase controlConverterCmd = new ControlConverter().Cmd;
            routingLevel.AddCmd(controlConverterCmd);
            CmdBase fileDictionaryCmd = new FileDictionary().Cmd;
            routingLevel.AddCmd(fileDictionaryCmd);
            // The device-level commands defined alongside this class are added to the same level
            // as the others.
            CmdBase systemResetCmd = new DeviceSystemResetCommand().Cmd;
            routingLevel.AddCmd(systemResetCmd);
            CmdBase openRemoteCmd = new OpenRemoteCommand().Cmd;
            routingLevel.AddCmd(openRemoteCmd);
            CmdBase pingCmd = new PingCommand().Cmd;
            routingLevel.AddCmd(pingCmd);
            CmdBase renameCmd = new RenameDeviceCommand().Cmd;
            routingLevel.AddCmd(renameCmd);
            CmdBase requestsCmd = new RequestsCommand().Cmd;
            routingLevel.AddCmd(requestsCmd);
            CmdBase rxFlowsCmd = new RxFlowsCommand().Cmd;
            routingLevel.AddCmd(rxFlowsCmd);
            CmdBase functionStreamCmd = new FunctionStream().Cmd;
            routingLevel.AddCmd(functionStreamCmd);
            CmdBase preferredMasterCmd = new SetClockingStatusPreferredMasterCommand().Cmd;
            routingLevel.AddCmd(preferredMasterCmd);
            CmdBase networkLayoutCmd = new NetworkLayout().Cmd;
            routingLevel.AddCmd(networkLayoutCmd);
            CmdBase assistantSetCmd = new AssistantSet().Cmd;
            routingLevel.AddCmd(assistantSetCmd);
            CmdBase menuItemSetCmd = new MenuItemSet().Cmd;
            routingLevel.AddCmd(menuItemSetCmd);
            CmdBase lineLoaderCmd = new LineLoader().Cmd;
            routingLevel.AddCmd(lineLoaderCmd);
            CmdBase diskStreamCmd = new DiskStream().Cmd;
            routingLevel.AddCmd(diskStreamCmd);
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through ICommand.
        /// It adds the whole routing level as a single child rather than adding each command
        /// separately.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel level)
        {
            level.AddCmd(routingLevel);
        }
    }

}
