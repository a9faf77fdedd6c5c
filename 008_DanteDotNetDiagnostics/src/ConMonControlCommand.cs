/*
 * Defines the CONTrol command, which sends a unicast control message under the PRIRORA vendor ID
 * to a named device. The handler checks the device argument, wraps the optional data in a message
 * request, queues the request with the ConMon client and prints that the request was made. The
 * outcome arrives later through the static response callback, which writes it to the trace log.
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
    /// Command to send a unicast ConMon control message.
    /// </summary>
    internal class ConMonControlCommand : ConMonCommand
    {
        public ConMonControlCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                // Each read builds a new Cmd. The handler reads both the mandatory device name and
                // the optional data argument declared here from the same argument values.
                return new Cmd("CONTrol",
                               "Send a unicast control message using PRIRORA vendor ID, optionally with data.",
                               SendControlMessage,
                               new Argument[]
                               {
                                   CommonDiagnostics.MandatoryDeviceNameArg,
                                   OptionalDataArgument
                               });
            }
        }

        private void SendControlMessage(UserArgumentValues args)
        {
            var deviceName = ExtractMandatoryDeviceName(args);
            // A null name means no usable device was given, so nothing is queued or printed.
            if (deviceName == null)
            {
                return;
            }

            var request = new TxMessageRequest(
                                                     new TxMessage(
                                                                   deviceName,
                                                                   PriroraVendorId,
                                                                   new MessagePayload(
                                                                                      ExtractOptionalData(
                                                                                                          args)),
                                                                   "Diagnostics.ControlCommand"))
            {
                // The callback is set before the request is queued so the response can be reported
                // when the client hands the request back.
                Callback = OnControlMessageResponse
            };
            ConMonClient.RequestSendControlMessage(
                                                   request);
            // This is printed right after queuing, so it reports only that the request was made,
            // not whether the message was delivered.
            StandardPrintResult("Request to send control message to " + deviceName);
        }

        public static void OnControlMessageResponse(TxMessageRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information,
                             0,
                             "Response to request to send control message to " +
                             request.Message.DestinationDeviceName + ": " +
                             request.ResultString);
        }
    }
}
