/*
 * Adds a command that sends an identification query to one named device. The message is built by
 * IdentifyQueryMessageFactory instead of from user data, then queued as a control message. The
 * response is logged by TraceResponse.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
   internal class ConMonSendIdentifyCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
   {
      public ConMonSendIdentifyCommand()
        : base()
      {
      }

      public override CmdBase Cmd
      {
         get
         {
            return new Cmd("IDentify", "Send an identification request to a device.", SendIdentify, CommonDiagnostics.MandatoryDeviceNameArg);
         }
      }

      void SendIdentify(UserArgumentValues args)
      {
         var deviceName = ExtractMandatoryDeviceName(args);
         if (deviceName == null)
            return;

         var request = new TxMessageRequest(new IdentifyQueryMessageFactory().BuildMessage(deviceName)) { Callback = TraceResponse };
         ConMonClient.RequestSendControlMessage(request);
         // Printed as soon as the request is queued, so it reports that the request was issued,
         // not how the device answered.
         StandardPrintResult("Request to send identify message to " + deviceName, true);
      }

      public static void TraceResponse(TxMessageRequest request)
      {
         Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send identify message to " + request.Message.DestinationDeviceName + ": " + request.ErrorString);
      }
   }
}
