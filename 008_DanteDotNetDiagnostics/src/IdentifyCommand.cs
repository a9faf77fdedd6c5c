/*
 * Defines the "IDentify" command: its handler builds an identify query for the named device, wraps
 * it in a send request whose callback traces the response, and asks the client to send it as a
 * control message.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    internal class IdentifyCommand : Command
    {
        public IdentifyCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("IDentify",
                    "Send an identification request to a device.",
                    SendIdentify, MandatoryDeviceNameArg);
            }
        }

        private void SendIdentify(UserArgumentValues args)
        {
            string deviceName = ExtractMandatoryDeviceName(args);
            // A null name stops the command before any request is built.
            if (deviceName == null) return;

            TxMessageRequest request = new TxMessageRequest(
                new IdentifyQueryMessageFactory().BuildMessage(deviceName))
            {
                Callback = CloseIcon
            };
            Client.RequestSendControlMessage(request, throwOnInvalidDevice: false);
            // This reports only that the request was handed over; the device's response is traced
            // by CloseIcon when the request completes.
            StandardPrintResult("Request to send identify message to " + deviceName, true);
        }

        public static void CloseIcon(TxMessageRequest request)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to send identify message to " +  request.Message.DestinationDeviceName +  ": " + request.ErrorString);
        }
    }
}
