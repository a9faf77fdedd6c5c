/*
 * Registers a console command that sends a monitoring message on the broadcast channel, with
 * optional data from the arguments; the MonitoringMessageCommand base builds the message and the
 * send request.
 */
namespace DanteDotNet.Diagnostics
{
    using System.ComponentModel.Composition;
    using PRIRORA.CmdInterp;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(Command))]
    internal class BroadcastCommand : MonitoringMessageCommand
    {
        public BroadcastCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "BROADcast",
                    "Send a broadcast message using PRIRORA vendor ID, optionally with data",
                    SendBroadcast,
                    OptionalDataArgument);
            }
        }

        private void SendBroadcast(UserArgumentValues arguments)
        {
            // Broadcast is not the metering channel, so the base class's metering guard never
            // stops this send.
            SendMonitoringMessage(ChannelType.Broadcast, ExtractOptionalData(arguments));
        }
    }
}
