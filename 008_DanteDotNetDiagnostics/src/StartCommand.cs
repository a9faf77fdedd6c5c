/*
 * Handles the START command. It reads the channel type and direction from the user's arguments,
 * builds a monitoring request with the start flag set, and hands it to the connection-monitoring
 * registrar. Progress goes to Trace rather than the console: once when the request is sent, and
 * again from its callback with the response's error string.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command to request start of monitoring.
	/// </summary>
	internal class StartCommand : Command
	{
		public StartCommand()
		{ }

		/////////////////////////////////////////////////////////////////////////////////////////////
		#region Public properties

		/// <summary>
		/// Gets a command that can be added to the command tree so it can be invoked.
		/// </summary>
		public override CmdBase Cmd
		{
			get { return new Cmd("START", "Start receiving inbound/outbound monitoring messages", StartReceiving, MandatoryChannelTypeArg, MandatoryChannelDirectionArg); }
		}

		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////
		#region Private methods

		private void StartReceiving(UserArgumentValues currentKeywords)
		{
			ChannelType channelType;
			// A failed extraction ends the command without sending anything, and direction is read
			// only after a channel type was obtained.
			if (!ExtractChannelType(currentKeywords, out channelType)) return;

			ChannelDirection direction;
			if (!ExtractChannelDirection(currentKeywords, out direction)) return;

			var description = direction + " " + channelType + " monitoring messages";
			var request = new MonitoringMessageRequest(channelType, direction, true);
			// The closure captures description, so the response log names the same type and
			// direction as the request.
			request.Callback = (response) => Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to start receiving " + description + ": " + response.ErrorString);

			DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
			Trace.TraceEvent(TraceEventType.Information, 0, "Requested to start receiving " + description);
		}

		#endregion
	}
}
