/*
 * Defines the START command, which asks the ConMon client to begin delivering monitoring messages
 * for one channel type and one channel direction, both mandatory arguments. StartMonitoring checks
 * the two arguments through the base class extractors, builds a request with its flag set to true,
 * and attaches a RequestContext whose description is shared between the immediate trace entry and
 * the later response callback.
 */
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command object used to start monitoring
	/// </summary>
	internal class StartMonitoringCommand: PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
	{
        //=================================================================
        // INTERFACE

        public StartMonitoringCommand()
        {
        }

        /// <summary>
		/// Base Cmd for this command.
		/// </summary>
		public override CmdBase Cmd
		{
			get
			{
				return new Cmd("START", "Start receiving inbound/outbound monitoring messages", StartMonitoring,
					MandatoryChannelTypeArg,
					MandatoryChannelDirectionArg);
			}
		}

        //=================================================================
        // IMPLEMENTATION

        private void StartMonitoring( UserArgumentValues args )
		{
			RequestContext context = new RequestContext();
			// If either extractor returns false the method returns before any request is built or
			// sent.
			if ( !ExtractChannelType( args, out ChannelType channelType ) )
			{
				return;
			}

			if ( !ExtractChannelDirection( args, out ChannelDirection channelDirection ) )
			{
				return;
			}

			// The description is kept on the context because the callback receives only the
			// request and needs it to say which direction and type the response answers.
			context.description = channelDirection + " " + channelType + " monitoring messages";

			MonitoringMessageRequest request = new MonitoringMessageRequest(
				channelType,
				channelDirection,
				true);

			// The callback is a method of this context instance, so each request's response is
			// traced with its own description plus the request's ErrorString.
			request.Callback = context.OnResponse;

			Client.MessagingConfiguration.RequestReceiveMonitoringMessages(
				request );

			Trace.TraceEvent(
				TraceEventType.Information,
				0,
				"Requested to start receiving " + context.description );
		}

		private sealed class RequestContext
		{
			public string description;

			internal void OnResponse( MonitoringMessageRequest request )
			{
				Trace.TraceEvent(
					TraceEventType.Information,
					0,
					"Response to request to start receiving " + this.description +
					": " + request.ErrorString );
			}
		}
	}
}
