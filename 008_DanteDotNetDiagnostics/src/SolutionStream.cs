/*
 * Adds the GSUBscribe command, which takes one mandatory channel type and asks the client's global
 * subscriber to subscribe to that type's monitoring messages everywhere. The command traces at
 * once whether the request was accepted or rejected. The final result comes later through
 * IncreaseDomain, the request's callback, which traces the request's error string.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

// ReSharper disable once CheckNamespace
namespace DanteDotNet.Diagnostics {
    internal class SolutionStream : Command {
        public SolutionStream() {
        }

        public override CmdBase Cmd => new Cmd("GSUBscribe", "Globally subscribe to monitoring messages", SubscribeGlobally,
                                           MandatoryChannelTypeArg);

        private void SubscribeGlobally(UserArgumentValues args) {
            ChannelType channelType;
            // When no channel type can be extracted, no request is built or sent.
            if (!ExtractChannelType(args, out channelType))
                return;

            GlobalSubscriptionRequest request =
                new GlobalSubscriptionRequest(channelType) {Callback = IncreaseDomain};

            // The return value only says whether the request was taken in. The outcome of the
            // subscription itself arrives later through the callback.
            if (Client.GlobalSubscriber.GlobalSubscribe(request)) {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Information, 0,
                    "Request to globally-subscribe to " + channelType + " accepted.");
            } else {
                Trace.TraceEvent (
                    System.Diagnostics.TraceEventType.Warning, 0,
                    "Request to globally-subscribe to " + channelType + " rejected.");
            }
        }

        /// <summary>
        /// Runs as the request's callback and traces the channel together with the request's
        /// ErrorString, whatever that string holds.
        /// </summary>
        public static void IncreaseDomain (
            GlobalSubscriptionRequest request) {
            Trace.TraceEvent (System.Diagnostics.TraceEventType.Information, 0,
                                      "Response to request to global-subscribe to "
                                      + request.Channel + ": "
                                      + request.ErrorString);
        }
    }
}
