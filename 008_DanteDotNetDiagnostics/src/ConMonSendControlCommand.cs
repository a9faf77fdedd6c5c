/*
 * Adds a command that sends a unicast control message, with optional user data, to one named
 * device. The handler checks the device name, queues a TxMessageRequest through
 * ConMonClient.RequestSendControlMessage, and prints that the request was issued. The response is
 * logged later through TraceResponse.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
   internal class ConMonSendControlCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      public ConMonSendControlCommand()
        : base()
      {
      }

      public override CmdBase Cmd { get { return new Cmd("CONTrol", "Send a unicast control message using PRIRORA vendor ID, optionally with data.", SendControl,
                    CommonDiagnostics.MandatoryDeviceNameArg,
                    OptionalDataArgument); } }

      void SendControl(UserArgumentValues args)
      {
         var deviceName = ExtractMandatoryDeviceName(args);
         if (deviceName == null)
            return;

         // The payload carries the optional user data under the vendor ID. The response is logged
         // by TraceResponse.
         var request = new TxMessageRequest(new TxMessage(deviceName, PriroraVendorId, new MessagePayload(ExtractOptionalData(args)), "Diagnostics.ControlCommand")) { Callback = TraceResponse };
         // The second argument is passed as false here, while the identify command calls the
         // overload that takes only the request.
         ConMonClient.RequestSendControlMessage(request, false);
         StandardPrintResult("Request to send control message to " + deviceName, true);
      }

      /// <summary>
      /// Reads the destination back from the request's message, so the log names the device that
      /// the request targeted.
      /// </summary>
      public static void TraceResponse(TxMessageRequest request)
      {
         Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send control message to " + request.Message.DestinationDeviceName + ": " + request.ErrorString);
      }
   }
}
