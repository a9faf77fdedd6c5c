/*
 * Defines the "BROADcast" command, which takes optional data and passes it with the Broadcast
 * channel to the shared SendMonitoringMessage, where the request is built and sent.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal class SendBroadcastCommand : MonitoringMessageCommand
    {
        public SendBroadcastCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("BROADcast",
                    "Send a broadcast message using PRIRORA vendor ID, optionally with data.",
                    SendBroadcast, OptionalDataArgument);
            }
        }

        private void SendBroadcast(UserArgumentValues args)
        {
            // Broadcast is not Control, so the base method goes on to send it.
            SendMonitoringMessage(ChannelType.Broadcast, ExtractOptionalData(args));
        }
    }
}
