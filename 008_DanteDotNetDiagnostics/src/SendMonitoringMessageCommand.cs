/*
 * Provides the shared send path for monitoring messages used by the broadcast and status commands.
 * A request is built from the vendor ID and optional data with no destination device. It is passed
 * to ConMonClient.RequestSendMonitoringMessage with the chosen channel, and the answer comes back
 * later through TraceResponse.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
   internal abstract class SendMonitoringMessageCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      protected SendMonitoringMessageCommand()
        : base()
      {
      }

      protected void SendMonitoringMessage(ChannelType channel, byte[] data)
      {
         // The Control channel is refused with a warning, and nothing is sent or printed.
         if (channel == ChannelType.Control)
         {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0} is invalid for monitoring messages; message not sent.", channel);
            return;
         }

         var request = new TxMessageRequest(new TxMessage(PriroraVendorId,
                                                       new MessagePayload(data), "Diagnostics.MonitoringCommand")) { Callback = TraceResponse };

         // The outcome is reported asynchronously through TraceResponse. The line below only confirms
         // the request was issued.
         ConMonClient.RequestSendMonitoringMessage(request, channel, false);
         StandardPrintResult("Request to send monitoring message on " + channel + " channel", true);
      }

      public static void TraceResponse(TxMessageRequest request)
      {
         Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send monitoring message: " + request.ErrorString);
      }
   }
}
