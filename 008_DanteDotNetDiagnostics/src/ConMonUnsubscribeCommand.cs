/*
 * Defines the UNSUBscribe command, which removes subscriptions for a named device. When a channel
 * type is given it removes only that channel; otherwise it walks the device's current
 * subscriptions and removes each channel in turn. Every removal goes through
 * UnsubscribeFromChannel, which traces the immediate accept or reject and registers a callback for
 * the later response.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Diagnostics;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Command to unsubscribe a device's channel.
	/// </summary>
	internal class ConMonUnsubscribeCommand : ConMonCommand
	{
		public ConMonUnsubscribeCommand()
		{
		}

		public override CmdBase Cmd
		{
			get
			{
				return new Cmd("UNSUBscribe",
							   "Unsubscribe from a device",
							   UnsubscribeFromDevice,
							   new Argument[]
							   {
								   CommonDiagnostics.MandatoryDeviceNameArg,
								   OptionalChannelTypeArg
							   });
			}
		}

		private void UnsubscribeFromDevice(UserArgumentValues args)
		{
			var deviceName = ExtractMandatoryDeviceName(args);
			if (deviceName == null)
			{
				return;
			}

			// When no channel type is obtained, the command falls through to removing every
			// channel of the device.
			if (ExtractChannelType(args,
							   out var specificType))
			{
				UnsubscribeFromChannel(specificType,
								deviceName);
				return;
			}

			// Device names are matched exactly and case-sensitively here, unlike the substring
			// filter in PrintDevice, so a partial name unsubscribes nothing.
			var subscriptions = ConMonClient.DeviceChannelSubscriber.AllSubscriptions
											.Where(subscription => subscription.DeviceName == deviceName);
			foreach (var subscription in subscriptions)
			{
				UnsubscribeFromChannel(subscription.Channel,
								deviceName);
			}
		}

		private void UnsubscribeFromChannel(ChannelType channel,
									 string deviceName)
		{
			var deviceChannel = new SubscriptionRequest(channel,
															 deviceName)
			{
				Callback = OnUnsubscribeResponse
			};
			if (ConMonClient.DeviceChannelSubscriber.Unsubscribe(deviceChannel))
			{
				Trace.TraceEvent(TraceEventType.Information,
								 0,
								 string.Format("Request to unsubscribe from {0} channel of {1} accepted.",
											   channel,
											   deviceName));
				return;
			}

			// A rejected unsubscribe is traced as an error. When this is called from the loop,
			// processing then continues with the next channel.
			Trace.TraceEvent(TraceEventType.Error,
							 0,
							 string.Format("Request to unsubscribe from {0} channel of {1} rejected.",
										   channel,
										   deviceName));
		}

		public static void OnUnsubscribeResponse(SubscriptionRequest request)
		{
			Trace.TraceEvent(TraceEventType.Information,
							 0,
							 "Response to request to unsubscribe from " + request.Channel + " of " +
							 request.DeviceName + ": " + request.ResultString);
		}
	}
}
