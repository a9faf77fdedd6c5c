/*
 * Defines the IDentify command, which asks a named device to identify itself. The handler builds
 * the message with IdentifyQueryMessageFactory, sends it through the ConMon client's
 * control-message path and prints that the request was made. The static callback traces the result
 * when it comes back.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command to send an Identify request to a device.
    /// </summary>
    internal class ConMonIdentifyCommand : ConMonCommand
    {
        public ConMonIdentifyCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("IDentify",
                               "Send an identification request to a device.",
                               SendIdentify,
                               new[]
                               {
                                   CommonDiagnostics.MandatoryDeviceNameArg
                               });
            }
        }

        private void SendIdentify(UserArgumentValues args)
        {
            string deviceName = ExtractMandatoryDeviceName(args);
            // Without a device name the command stops here and queues nothing.
            if (deviceName == null)
            {
                return;
            }

            // Unlike CONTrol, the message content comes from the factory, so this command takes no
            // data argument.
            TxMessageRequest request = new TxMessageRequest(
                new IdentifyQueryMessageFactory().BuildMessage(deviceName))
            {
                Callback = OnIdentifyResponse
            };
            ConMonClient.RequestSendControlMessage(request);
            StandardPrintResult("Request to send identify message to " + deviceName);
        }

        /// <summary>
        /// Runs when the ConMon client reports back on the queued request. It only traces the
        /// destination device and the result text.
        /// </summary>
        public static void OnIdentifyResponse(TxMessageRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Response to request to send identify message to " +
                             request.Message.DestinationDeviceName + ": " +
                             request.ResultString);
        }
    }
}
