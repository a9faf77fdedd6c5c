/*
 * Adds a command that unsubscribes a named device from one channel type or, when no channel type
 * is given, from every channel it is currently subscribed on. Each unsubscribe goes through
 * RequestUnsubscribe, which sends a SubscriptionRequest with ReportUnsubscribeResult as its
 * callback and logs whether it was accepted or rejected at once.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using DanteFacade.ConMon;
using Utils;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonDeviceUnsubscribeCommand : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        public ConMonDeviceUnsubscribeCommand()
          : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                // The channel argument is optional here, unlike in the subscribe command, so
                // leaving it out requests removal of all of the device's subscriptions.
                return new Cmd("UNSUBscribe", "Unsubscribe from a device", UnsubscribeFromDevice,
                               CommonDiagnostics.MandatoryDeviceNameArg,
                               OptionalChannelTypeArg);
            }
        }

        void UnsubscribeFromDevice(UserArgumentValues args)
        {
            var match = new DeviceMatch();

            match.DeviceName = ExtractMandatoryDeviceName(args);
            if (match.DeviceName == null)
                return;

            ChannelType channel;
            // With no channel, the current subscriptions are filtered by device name and one
            // request is sent for each match. If nothing matches, nothing is sent and nothing is
            // logged.
            if (ExtractChannelType(args, out channel))
                RequestUnsubscribe(channel, match.DeviceName);
            else
                foreach (var subscription in
                        ConMonClient.DeviceChannelSubscriber.AllSubscriptions.Where(match.Matches))
                    RequestUnsubscribe(subscription.Channel, match.DeviceName);
        }

        void RequestUnsubscribe(ChannelType channel, string deviceName)
        {
            var request = new SubscriptionRequest(channel, deviceName) { Callback = ReportUnsubscribeResult };

            // A false result means the request was rejected immediately. An accepted request
            // reports its result later through ReportUnsubscribeResult.
            if (ConMonClient.DeviceChannelSubscriber.Unsubscribe(request))
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " accepted.");
            else
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " rejected.");
        }

        public static void ReportUnsubscribeResult(SubscriptionRequest request)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to unsubscribe from " + request.Channel + " of " + request.DeviceName + ": " + request.ErrorString);
        }
        /// <summary>
        /// Holds the device name so that its Matches method can serve as the Where predicate. The
        /// comparison uses string equality, so it is exact and case-sensitive.
        /// </summary>
        sealed class DeviceMatch
        {
            public string DeviceName;
            public bool Matches(ClientSubscription subscription) {
                return subscription.DeviceName == DeviceName;
            }
        }
    }
}
