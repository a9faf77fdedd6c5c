/*
 * Defines the STATus command. It sends a monitoring message with optional data on the Status
 * channel, using the shared sender in ConMonMonitoringMessageCommand.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command to send status ConMon message.
    /// </summary>
    internal class ConMonStatusCommand : ConMonMonitoringMessageCommand
    {
        public ConMonStatusCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("STATus",
                               "Send a multicast status message using PRIRORA vendor ID, optionally with data.",
                               SendStatus,
                               new[]
                               {
                                   OptionalDataArgument
                               });
            }
        }


        private void SendStatus(UserArgumentValues args)
        {
            // Status is always an accepted channel for the base sender, so this command never
            // reaches the Control rejection.
            SendMonitoringMessage(
                                  ChannelType.Status,
                                  ExtractOptionalData(args));
        }
    }
}
