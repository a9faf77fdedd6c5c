/*
 * Implements the START monitoring command. StartReceiving reads the mandatory channel type and
 * direction through helpers inherited from the ConMon base Command. If either cannot be extracted,
 * it returns without sending anything. Otherwise it sends a MonitoringMessageRequest with its flag
 * set to true to the ConMon channel registrar. Both the submission and the later response are
 * written to Trace as informational events.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using DanteFacade.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    //
    // Class to handle the "START" command: request to start receiving monitoring messages
    // of the given channel type and direction.
    //
    internal class StartRxMonitoringCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "START",
                    "Start receiving inbound/outbound monitoring messages",
                    StartReceiving,
                    MandatoryChannelTypeArg,
                    MandatoryChannelDirectionArg
                );
            }
        }
        //
        // Request to start receiving monitoring messages.
        //
        private void StartReceiving(UserArgumentValues arguments)
        {
            ChannelType channelType;
            // The helpers report failure through their return value; these early returns mean a
            // bad argument never produces a request.
            if (!ExtractChannelType(arguments, out channelType))
            {
                return;
            }

            ChannelDirection channelDirection;
            if (!ExtractChannelDirection(arguments, out channelDirection))
            {
                return;
            }

            // Direction followed by type, reused in both trace messages so that the request and
            // its response can be matched in the log.
            string description = channelDirection + " " + channelType + " monitoring messages";

            // The true flag is the only difference from the request built by the STOP command.
            MonitoringMessageRequest request = new MonitoringMessageRequest(channelType, channelDirection, true)
            {
                Callback = response => Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Response to request to start receiving " + description + ": " + response.ResultString)
            };

            DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
            // Written right after submitting; the response is logged separately by the callback,
            // along with its ResultString.
            Trace.TraceEvent(TraceEventType.Information, 0, "Requested to start receiving " + description);
        }
    }
}
