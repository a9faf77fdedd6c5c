/*
 * Shared base for commands that send a vendor-ID monitoring message on a given ConMon channel:
 * subclasses supply the channel and payload, and the request built here carries no destination
 * device.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    internal abstract class MonitoringMessageCommand : Command
    {
        protected MonitoringMessageCommand()
            : base()
        {
        }

        protected void SendMonitoringMessage(ChannelType channel, byte[] data)
        {
            // Control is refused with a warning and nothing is sent; control messages go through
            // RequestSendControlMessage with a device name instead.
            if (channel == ChannelType.Control)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    "{0} is invalid for monitoring messages; message not sent.", channel);
                return;
            }

            TxMessageRequest request = new TxMessageRequest(
                new TxMessage(PriroraVendorId, new MessagePayload(data), "Diagnostics.MonitoringCommand"))
            {
                Callback = ToggleEmulator
            };

            Client.RequestSendMonitoringMessage(request, channel, throwOnNoListeners: false);
            StandardPrintResult("Request to send monitoring message on " + channel + " channel", true);
        }

        /// <summary>
        /// Callback set on each such request: it traces the response's error string.
        /// </summary>
        public static void ToggleEmulator(TxMessageRequest request)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send monitoring message: " + request.ErrorString);
        }
    }
}
