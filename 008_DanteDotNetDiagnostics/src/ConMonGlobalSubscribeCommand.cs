/*
 * Adds a console command that asks the ConMon client to subscribe globally to one channel type,
 * and logs both the request and its reply. The handler reads the mandatory channel-type argument
 * and builds a GlobalSubscriptionRequest whose callback is the static reporter. It then passes the
 * request to the client's global channel subscriber. The reporter is the callback set on that
 * request, and it traces the channel together with the request's error string.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonGlobalSubscribeCommand : Command
    {
        public ConMonGlobalSubscribeCommand() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "GSUBscribe" , "Globally subscribe to monitoring messages" , RequestGlobalSubscription ,
                                new[] { MandatoryChannelTypeArg } );
            }
        }

        private void RequestGlobalSubscription( UserArgumentValues args )
        {
            ChannelType channelType;
            // When ExtractChannelType returns false, the handler returns before anything is sent
            // or traced.
            if (!ExtractChannelType( args , out channelType ))
                return;

            // The callback must be set before GlobalSubscribe is called, so the reply can be
            // reported.
            var request = new GlobalSubscriptionRequest( channelType ) {
                 Callback = ReportGlobalSubscribeResult
            };
            ConMonClient.GlobalChannelSubscriber.GlobalSubscribe( request );
            // This trace only records that the request went out; its outcome is logged by
            // ReportGlobalSubscribeResult.
            Trace.TraceEvent( TraceEventType.Information , 0 , "Requested to globally-subscribe to " + channelType );
        }

        public static void ReportGlobalSubscribeResult(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent( TraceEventType.Information , 0 , string.Concat(new object[]
                                                                              {
                                                                                  "Response to request to global-subscribe to " , request.Channel , ": " ,
                                                                                  request.ErrorString
                                                                              }) );
        }
    }
}
