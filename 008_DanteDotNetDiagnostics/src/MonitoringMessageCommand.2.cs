/*
 * Base for commands that send a monitoring message under the PRIRORA vendor ID on a chosen
 * channel, used by the broadcast and status commands. The message names no destination device and
 * carries only the channel and the payload.
 */
namespace DanteDotNet.Diagnostics
{
    using System.Diagnostics;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;
    using PRIRORA.Severity;

    internal abstract class MonitoringMessageCommand : Command
    {
        protected MonitoringMessageCommand()
        {
        }

        protected void SendMonitoringMessage(ChannelType channel, byte[] data)
        {
            // Metering is refused: an error is traced and no request reaches the client.
            if (channel == ChannelType.Metering)
            {
                Trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "{0} is invalid for monitoring messages; message not sent.",
                    channel);
                return;
            }

            TxMessageRequest request = new TxMessageRequest(new TxMessage(PriroraVendorId, new MessagePayload(data)))
            {
                // The response callback only traces the request's error string;
                // StandardPrintResult prints the immediate result.
                Callback = OnMonitoringMessageResponse
            };

            StandardPrintResult(
                "Request to send monitoring message on " + channel + " channel",
                Client.RequestSendMonitoringMessage(request, channel));
        }

        public static void OnMonitoringMessageResponse(TxMessageRequest request)
        {
            Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Response to request to send monitoring message: " + request.ErrorString);
        }
    }
}
