using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Removes one channel from a device, or every configured channel on that device when no
    /// channel is given.
    /// </summary>
    internal class UnsubscribeCommand : Command
    {
        public UnsubscribeCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("UNSUBscribe",
                "Unsubscribe from a device",
                Unsubscribe, MandatoryDeviceNameArg, OptionalChannelTypeArg);
            }
        }

        private void Unsubscribe(UserArgumentValues args)
        {
            string deviceName = ExtractMandatoryDeviceName(args);
            if (deviceName == null) return;

            ChannelType channel;
            // The channel argument is optional here. If it is present, only that one channel is
            // unsubscribed.
            if (ExtractChannelType(args, out channel))
            {
                RequestUnsubscribe(channel, deviceName);
                return;
            }

            // The device name must match exactly and case matters, unlike the partial, case-blind
            // filter in Print. A device with no subscriptions sends no requests.
            foreach (ClientSubscription subscription in Client.ConfiguredChannelSubscriptions.AllSubscriptions
                                                        .Where(candidate => candidate.DeviceName == deviceName)) {
                                                        RequestUnsubscribe(subscription.Channel, deviceName);
}

        }

        /// <summary>
        /// Sends one unsubscribe request. Each channel gets its own request and its own callback
        /// report.
        /// </summary>
        private void RequestUnsubscribe(ChannelType channel, string deviceName)
        {
            SubscriptionRequest request = new SubscriptionRequest(channel, deviceName)
            {
                Callback = OrderMethod // since we're not the Gui, we have to specify our own status callback
            };

            if (Client.ChannelsSubscriber.Unsubscribe(request))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Request to unsubscribe from " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        public static void OrderMethod(SubscriptionRequest request)
        {
            // if Callback is set via object initializer above then this method gets called when the
            // request is complete irrespective of whether it was accepted or rejected by Dante software
            // In this case we just write a message to the trace that tells us whether the request worked.
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to unsubscribe from " +  request.Channel + " of "
                             + request.DeviceName + ": " + request.ErrorString);
        }
    }
}
