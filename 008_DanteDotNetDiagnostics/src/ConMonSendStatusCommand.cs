/*
 * Adds the status send command, which forwards optional user data to the shared
 * SendMonitoringMessage helper with the Status channel type. The message is therefore sent as a
 * multicast monitoring message.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonSendStatusCommand : SendMonitoringMessageCommand
    {
        public ConMonSendStatusCommand()
          : base()
        {
        }

        public override CmdBase Cmd
        {
            get { return new Cmd("STATus", "Send a multicast status message using PRIRORA vendor ID, optionally with data.", SendStatus, OptionalDataArgument); }
        }

        void SendStatus(UserArgumentValues args)
        {
            SendMonitoringMessage(ChannelType.Status, ExtractOptionalData(args));
        }
    }
}
