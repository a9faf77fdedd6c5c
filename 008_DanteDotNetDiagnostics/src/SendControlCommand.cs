/*
 * The handler checks for a device name, builds a send request with the optional payload and a
 * callback that traces the response, and asks the client to send it as a control message, printing
 * that it was requested.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Sends a unicast control message with the PRIRORA vendor ID to a named device. The data is
    /// optional.
    /// </summary>
    internal class SendControlCommand : Command
    {
        public SendControlCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("CONTrol",
                    "Send a unicast control message using PRIRORA vendor ID, optionally with data.",
                    SendControl, MandatoryDeviceNameArg, OptionalDataArgument);
            }
        }

        private void SendControl(UserArgumentValues args)
        {
            string deviceName = ExtractMandatoryDeviceName(args);
            // A null name ends the command before anything is sent.
            if (deviceName == null) return;

            // Unlike monitoring messages, this TxMessage names its destination device, which the
            // callback later reads back as DestinationDeviceName.
            TxMessageRequest request = new TxMessageRequest(
                new TxMessage(deviceName, PriroraVendorId, new MessagePayload(ExtractOptionalData(args)), "Diagnostics.ControlCommand"))
            {
                Callback = CloseIcon
            };

            Client.RequestSendControlMessage(request, throwOnInvalidDevice: false);
            // Reports only that the request was handed over; the outcome comes from CloseIcon.
            StandardPrintResult("Request to send control message to " + deviceName, true);
        }

        public static void CloseIcon(TxMessageRequest request)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send control message to " + request.Message.DestinationDeviceName + ": " + request.ErrorString);
        }
    }
}
