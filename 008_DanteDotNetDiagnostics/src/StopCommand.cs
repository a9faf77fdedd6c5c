/*
 * Handles the STOP command in the same way as START. It reads channel type and direction, builds a
 * monitoring request with the flag false, and passes it to the same registrar method used for
 * starting. Trace records the request and, through the callback, the response's error string.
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
	/// Command to request stop of monitoring.
	/// </summary>
	internal class StopCommand : Command
	{
		public StopCommand()
		{ }

		/////////////////////////////////////////////////////////////////////////////////////////////
		#region Public properties

		/// <summary>
		/// Gets a command that can be added to the command tree so it can be invoked.
		/// </summary>
		public override CmdBase Cmd
		{
			get { return new Cmd("STOP", "Stop receiving inbound/outbound monitoring messages", StopReceiving, MandatoryChannelTypeArg, MandatoryChannelDirectionArg); }
		}

		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////
		#region Private methods

		private void StopReceiving(UserArgumentValues currentKeywords)
		{
			ChannelType channelType;
			// If either argument cannot be extracted, the method returns early and no request is
			// sent.
			if (!ExtractChannelType(currentKeywords, out channelType)) return;

			ChannelDirection direction;
			if (!ExtractChannelDirection(currentKeywords, out direction)) return;

			var description = direction + " " + channelType + " monitoring messages";
			// The third argument, false, is the only difference from the start request; the
			// registrar call is the same.
			var request = new MonitoringMessageRequest(channelType, direction, false);
			request.Callback = (response) => Trace.TraceEvent(TraceEventType.Information, 0, "Response to request to stop receiving " + description + ": " + response.ErrorString);

			DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(request);
			Trace.TraceEvent(TraceEventType.Information, 0, "Requested to stop receiving " + description);
		}

		#endregion
	}
}
