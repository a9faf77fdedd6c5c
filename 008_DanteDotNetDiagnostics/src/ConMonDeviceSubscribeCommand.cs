/*
 * Adds a command that asks the client's device channel subscriber to subscribe to one channel type
 * on a named device. The handler checks both mandatory arguments and builds a SubscriptionRequest
 * that carries ReportSubscribeResult as its callback. It then logs whether the subscriber accepted
 * or rejected the request at once. The later response arrives through that callback.
 */
using System;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using DanteFacade.ConMon;
using Utils;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonDeviceSubscribeCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public ConMonDeviceSubscribeCommand()
          : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("SUBscribe", "Subscribe to a channel on a device", SubscribeToChannel, CommonDiagnostics.MandatoryDeviceNameArg, MandatoryChannelTypeArg);
            }
        }

        void SubscribeToChannel(UserArgumentValues args)
        {
            var deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null)
                return;

            ChannelType channel;
            // If no channel type can be extracted, the command stops before any request is built,
            // so nothing reaches the subscriber.
            if (!ExtractChannelType(args, out channel))
                return;

            var request = new SubscriptionRequest(channel, deviceName) { Callback = ReportSubscribeResult };

            if (ConMonClient.DeviceChannelSubscriber.Subscribe(request))
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " accepted.");
            else
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " rejected.");
        }

        /// <summary>
        /// Runs as the request's callback and logs the channel, the device and the request's
        /// ErrorString together.
        /// </summary>
        public static void ReportSubscribeResult(SubscriptionRequest request)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to subscribe to " + request.Channel + " of " + request.DeviceName + ": " + request.ErrorString);
        }
    }
}
