/*
 * Defines the "STATus" command, which takes optional data and passes it with the Status channel to
 * the shared SendMonitoringMessage, where the request is built and sent.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal class SendStatusCommand : MonitoringMessageCommand
    {
        public SendStatusCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("STATus",
                    "Send a multicast status message using PRIRORA vendor ID, optionally with data.",
                    SendStatus, OptionalDataArgument);
            }
        }

        private void SendStatus(UserArgumentValues args)
        {
            // Status is not Control, so the base method goes on to send it.
            SendMonitoringMessage (ChannelType.Status, ExtractOptionalData(args));
        }
    }
}
