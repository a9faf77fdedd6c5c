/*
 * Provides the shared send path for monitoring-message commands such as BROADcast and STATus.
 * Subclasses pick a channel and a payload. This base wraps the payload in a message under the
 * PRIRORA vendor ID, queues it on that channel through the ConMon client and reports the result
 * later through a static callback.
 */
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.DanteAPI;
using System.Diagnostics;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    internal abstract class ConMonMonitoringMessageCommand : ConMonCommand
    {
        protected ConMonMonitoringMessageCommand()
        {
        }


        protected void SendMonitoringMessage(ChannelType channel,
                                             byte[] payload)
        {
            // Control is refused with a warning and nothing is queued. Control messages are sent
            // to a named device through RequestSendControlMessage instead.
            if (channel == ChannelType.Control)
            {
                Trace.TraceEvent(TraceEventType.Warning,
                                 0,
                                 "{0} is invalid for monitoring messages; message not sent.",
                                 channel);
                return;
            }

            // The message is built without a destination device name, unlike the one in CONTrol.
            var deviceChannel = new TxMessageRequest(
                                                     new TxMessage(
                                                                   PriroraVendorId,
                                                                   new MessagePayload(payload),
                                                                   "Diagnostics.MonitoringCommand"))
            {
                Callback = OnMonitoringMessageResponse
            };
            ConMonClient.RequestSendMonitoringMessage(deviceChannel, channel);
            StandardPrintResult("Request to send monitoring message on " + channel + " channel");
        }

        public static void OnMonitoringMessageResponse(TxMessageRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Response to request to send monitoring message: " + request.ResultString);
        }
    }
}
