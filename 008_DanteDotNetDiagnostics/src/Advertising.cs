/*
 * Two console commands, GSUBscribe and GUNSUBscribe, take a mandatory channel type argument, build
 * a GlobalSubscriptionRequest for that channel and pass it to the ConMon client's global channel
 * subscriber. Each command writes an Information trace as soon as the request is handed over. Each
 * also sets a static callback on the request that logs the channel and its ResultString, so the
 * outcome is recorded separately from the request.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    class GlobalSubscribeCommand : Command
    {
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("GSUBscribe", "Globally subscribe to monitoring messages", Execute, MandatoryChannelTypeArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // If the channel type cannot be extracted from the arguments, the command returns
            // without sending a request and without writing a trace.
            if (!ExtractChannelType(args, out var channelType))
            {
                return;
            }
            var req = new GlobalSubscriptionRequest(channelType)
            {
                Callback = OnGlobalSubscribeResponse,
            };
            DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalSubscribe(req);
            // This trace records only that the request was handed over, not whether it succeeded;
            // the assigned callback reports the result.
            Trace.TraceEvent(TraceEventType.Information, 0, "Requested to globally-subscribe to " + channelType);
        }

        /// <summary>
        /// Set as the request's Callback, so it logs whatever ResultString the request carries when
        /// the subscriber invokes it.
        /// </summary>
        public static void OnGlobalSubscribeResponse(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to global-subscribe to " + request.Channel + ": " + request.ResultString);
        }
        public GlobalSubscribeCommand()
        {
        }
    }
    class GlobalUnsubscribeCommand : Command
    {
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("GUNSUBscribe", "Globally unsubscribe from monitoring messages", Execute, MandatoryChannelTypeArg);
            }
        }

        void Execute(UserArgumentValues args)
        {
            if (!ExtractChannelType(args, out var channelType))
            {
                return;
            }
            var req = new GlobalSubscriptionRequest(channelType)
            {
                Callback = OnGlobalUnsubscribeResponse,
            };
            // This mirrors the subscribe path, but calls GlobalUnsubscribe and uses a callback
            // with its own log text.
            DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalUnsubscribe(req);
            Trace.TraceEvent(TraceEventType.Information, 0, "Requested to globally-unsubscribe from " + channelType);
        }

        public static void OnGlobalUnsubscribeResponse(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to global-unsubscribe from " + request.Channel + ": " + request.ResultString);
        }
    }
}
