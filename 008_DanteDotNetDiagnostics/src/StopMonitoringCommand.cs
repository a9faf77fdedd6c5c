/*
 * Defines the STOP command, which sends the same kind of monitoring request as START but with its
 * flag set to false, for a mandatory channel type and direction. The arguments are checked first,
 * then a RequestContext carries the description into both the trace entry written when the request
 * is sent and the one written on response.
 */
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics 
{
	/// <summary>
	/// Command object used to stop monitoring
	/// </summary>
	internal class StopMonitoringCommand: PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
	{
	    public StopMonitoringCommand()
		{
		}

		/// <summary>
		/// Base Cmd for this command.
		/// </summary>
		public override CmdBase Cmd
		{
			get
			{
				return new Cmd("STOP", "Stop receiving inbound/outbound monitoring messages", StopMonitoring,
					MandatoryChannelTypeArg,
					MandatoryChannelDirectionArg);
			}
		}

		//=================================================================
		// PRIVATE METHODS

		private void StopMonitoring( UserArgumentValues args )
		{
            RequestContext context = new RequestContext();

			// A false result from either extractor ends the command before any request is built or
			// sent.
			if ( !ExtractChannelType( args, out ChannelType channelType ) )
			{
				return;
			}

			if ( !ExtractChannelDirection( args, out ChannelDirection channelDirection ) )
			{
				return;
			}

			context.description = channelDirection + " " + channelType + " monitoring messages";

			MonitoringMessageRequest request = new MonitoringMessageRequest(
				channelType,
				channelDirection,
				false);

			request.Callback = context.OnResponse;

			Client.MessagingConfiguration.RequestReceiveMonitoringMessages(
				request );

			Trace.TraceEvent(
				TraceEventType.Information,
				0,
				"Requested to stop receiving " + context.description );
		}

		private sealed class RequestContext
		{
			public string description;

			/// <summary>
			/// Runs when the response arrives and traces the stored description together with the
			/// request's ErrorString.
			/// </summary>
			internal void OnResponse( MonitoringMessageRequest request )
			{
				Trace.TraceEvent(
					TraceEventType.Information,
					0,
					"Response to request to stop receiving " + this.description +
					": " + request.ErrorString );
			}
		}
	}
}
