using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command that subscribes to one monitoring channel type on one named device.
    /// </summary>
    internal class SubscribeCommand : Command
    {
        public SubscribeCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("SUBscribe",
                    "Subscribe to a channel on a device",
                    Subscribe, MandatoryDeviceNameArg, MandatoryChannelTypeArg);
            }
        }

        private void Subscribe(UserArgumentValues args)
        {
            string deviceName = ExtractMandatoryDeviceName(args);
            // A null name means the argument was missing or invalid, and the extraction helper has
            // already dealt with it.
            if (deviceName == null) return;

            ChannelType channel;
            if (!ExtractChannelType(args, out channel)) return;

            // The callback runs when the request completes, whether it was accepted or rejected.
            SubscriptionRequest request = new SubscriptionRequest(channel, deviceName)
            {
                Callback = JoinServer // since we're not the Gui, we have to specify our own status callback
            };

            // Accepted only means the request was queued. The real result is traced later by
            // JoinServer.
            if (Client.ChannelsSubscriber.Subscribe(request))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " accepted.");
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "Request to subscribe to " + channel + " channel of " + deviceName + " rejected.");
            }
        }

        public static void JoinServer(SubscriptionRequest request)
        {
            // if Callback is set via object initializer above then this method gets called when the
            // request is complete irrespective of whether it was accepted or rejected by Dante software
            // In this case we just write a message to the trace that tells us whether the request worked.
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Response to request to subscribe to " +  request.Channel + " of "
                             + request.DeviceName + ": " + request.ErrorString);
        }
    }
}
