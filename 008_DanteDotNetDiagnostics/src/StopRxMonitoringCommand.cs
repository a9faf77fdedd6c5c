/*
 * Implements the STOP monitoring command. StopReceiving extracts the mandatory channel type and
 * direction with the inherited helpers, and returns early if either fails. It then submits a
 * MonitoringMessageRequest with its flag set to false to the same registrar method that START
 * uses. The submission and the response are both traced as informational events.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using DanteFacade.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    //
    // Class to handle the "STOP" command: request to stop receiving monitoring messages
    // of the given channel type and direction.
    //
    internal class StopRxMonitoringCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "STOP",
                    "Stop receiving inbound/outbound monitoring messages",
                    StopReceiving,
                    MandatoryChannelTypeArg,
                    MandatoryChannelDirectionArg
                );
            }
        }
        //
        // Request to stop receiving monitoring messages.
        //
        private void StopReceiving(UserArgumentValues arguments)
        {
            ChannelType channelType;
            // Each failed extraction ends the command before any request is built or sent.
            if (!ExtractChannelType(arguments, out channelType))
            {
                return;
            }

            ChannelDirection channelDirection;
            if (!ExtractChannelDirection(arguments, out channelDirection))
            {
                return;
            }

            string description = channelDirection + " " + channelType + " monitoring messages";

            // The false flag is what turns this into a stop request; the rest matches START.
            MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, false)
            {
                Callback = response => Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Response to request to stop receiving " + description + ": " + response.ResultString)
            };

            DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
            // Logged on submission; the callback adds a second trace entry carrying the response's
            // ResultString.
            Trace.TraceEvent(TraceEventType.Information, 0, "Requested to stop receiving " + description);
        }
    }
}
