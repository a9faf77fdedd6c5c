using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Console command that asks for all subscriptions on one channel type to be dropped at once.
    /// It takes no device argument, so it applies to every device.
    /// </summary>
    internal class GlobalUnsubscribeCommand : Command
    {
        public GlobalUnsubscribeCommand()
            : base()
        {
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("GUNSUBscribe",
                    "Globally unsubscribe from monitoring messages",
                    GlobalUnsubscribe, MandatoryChannelTypeArg);
            }
        }

        private void GlobalUnsubscribe(UserArgumentValues args)
        {
            ChannelType channel;
            // Stops when the channel argument cannot be read. The helper is left to report the
            // problem, so nothing is sent.
            if (!ExtractChannelType(args, out channel)) return;

            // The callback reports the final outcome later. The trace lines below only say whether
            // the request was queued.
            GlobalSubscriptionRequest request = new GlobalSubscriptionRequest(channel)
            {
                Callback = ResolveConfig // since we're not the Gui, we have to specify our own status callback
            };

            // A false result means the request was refused up front, and the callback may never
            // run for it.
            if (Client.GlobalSubscriber.GlobalUnsubscribe(request))
            {Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Request to globally-unsubscribe from " + channel + " accepted"); }
            else
            {Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Request to globally-unsubscribe from " + channel + " rejected.");}
        }

        public static void ResolveConfig(GlobalSubscriptionRequest request)
        {
            // if Callback is set via object initializer above then this method gets called when the
            // request is complete irrespective of whether it was accepted or rejected by Dante software
            // In this case we just write a message to the trace that tells us whether the request worked.
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                             "Response to request to global-unsubscribe from " + request.Channel + ": "
                             + request.ErrorString);
        }
    }
}
