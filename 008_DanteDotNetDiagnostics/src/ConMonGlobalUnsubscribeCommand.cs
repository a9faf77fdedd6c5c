/*
 * Adds the console command that reverses the global subscribe command: it asks the ConMon client
 * to unsubscribe globally from one channel type. It builds the same kind of
 * GlobalSubscriptionRequest as the subscribe command, but hands it to GlobalUnsubscribe with its
 * own reporter as the callback. The reporter traces the channel and the request's error string, so
 * both the request and its outcome appear in the trace output.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    internal class ConMonGlobalUnsubscribeCommand : Command
    {
        public ConMonGlobalUnsubscribeCommand() { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "GUNSUBscribe" , "Globally unsubscribe from monitoring messages" ,
                                RequestGlobalUnsubscription , new[]
                                               {
                                                   MandatoryChannelTypeArg
                                               } );
            }
        }

        private void RequestGlobalUnsubscription( UserArgumentValues args )
        {
            ChannelType channelType;
            // When the mandatory channel-type argument can't be extracted, the handler returns
            // before any request is built, sent or traced.
            if (!ExtractChannelType( args , out channelType ))
                return;

            // Unsubscribing reuses GlobalSubscriptionRequest; only the method it is passed to and
            // the callback tell it apart from a subscribe.
            var request = new GlobalSubscriptionRequest( channelType ) {
                 Callback = ReportGlobalUnsubscribeResult
            };
            ConMonClient.GlobalChannelSubscriber.GlobalUnsubscribe( request );
            // This trace only records that the request was sent; ReportGlobalUnsubscribeResult
            // logs the result.
            Trace.TraceEvent( TraceEventType.Information , 0 , "Requested to globally-unsubscribe from " +
                                                                channelType );
        }

        /// <summary>
        /// Static, so the request can hold it as its callback without a reference to this command
        /// instance.
        /// </summary>
        public static void ReportGlobalUnsubscribeResult(GlobalSubscriptionRequest request)
        {
            Trace.TraceEvent( TraceEventType.Information , 0 , string.Concat(new object[]
                                                                              {
                                                                                  "Response to request to global-unsubscribe from " ,
                                                                                  request.Channel , ": " , request.ErrorString
                                                                              }) );
        }
    }
}
