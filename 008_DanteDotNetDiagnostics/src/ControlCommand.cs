/*
 * Registers the CONTrol console command, which sends a unicast control message under the PRIRORA
 * vendor ID to one named device, with optional data as the payload. The result of the send request
 * is printed at once, and the device's later response is traced through a callback.
 */
namespace DanteDotNet.Diagnostics
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using PRIRORA.CmdInterp;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;

    // MEF export to a command that knows how to attach itself to a containerized command level.
    [Export(typeof(Command))]
    internal class ControlCommand : Command
    {
        public ControlCommand()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "CONTrol",
                    "Send a unicast control message using PRIRORA vendor ID, optionally with data",
                    SendControlMessage,
                    CommonDiagnostics.MandatoryDeviceNameArg,
                    OptionalDataArgument);
            }
        }

        private void SendControlMessage(UserArgumentValues arguments)
        {
            string deviceName = ExtractMandatoryDeviceName(arguments);
            // A null name means the mandatory argument could not be extracted, and nothing is
            // sent.
            if (deviceName == null)
            {
                return;
            }

            TxMessageRequest request = new TxMessageRequest(
                new TxMessage(deviceName, PriroraVendorId, new MessagePayload(ExtractOptionalData(arguments))))
            {
                // The callback is set in the initializer, before the request goes to the client,
                // so a response cannot arrive without a handler.
                Callback = OnControlMessageResponse
            };

            StandardPrintResult("Request to send control message to " + deviceName, Client.RequestSendControlMessage(request));
        }

        public static void OnControlMessageResponse(TxMessageRequest request)
        {
            Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Response to request to send control message to " + request.Message.DestinationDeviceName + ": "
                + request.ErrorString);
        }
    }
}
