/*
 * Defines the BROADcast command. It sends a monitoring message with optional data on the Broadcast
 * channel by passing that fixed channel and the extracted payload to the shared monitoring-message
 * sender.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command to send broadcast CONMON message/
	/// </summary>
	internal class ConMonBroadcastCommand : ConMonMonitoringMessageCommand
	{
		public ConMonBroadcastCommand()
		{
		}

		public override CmdBase Cmd
		{
			get
			{
				return new Cmd("BROADcast",
							   "Send a broadcast message using PRIRORA vendor ID, optionally with data.",
							   SendBroadcast,
							   new[]
							   {
												   OptionalDataArgument
											   });
			}
		}

		private void SendBroadcast(UserArgumentValues args)
		{
			SendMonitoringMessage(
								  ChannelType.Broadcast,
								  ExtractOptionalData(args));
		}
	}
}
