/*
 * Links monitoring clients to RedNet devices by building a DeviceController per client and a
 * RedNetConMonDevice per construction request. It routes messages raised by the shared
 * MessageHandler to the devices registered under the message's device id, keeping only RedNet
 * devices. Only unit-change bodies are forwarded.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.DanteRedNetVendor.Device {
	public sealed class RedNetConMonMessagingGateway : ConMonMessagingGateway<DeviceController> {

		public RedNetConMonMessagingGateway() {
			// Each gateway instance subscribes separately, so each one receives every message the
			// handler raises.
			MessageHandler.Instance.ReceivedMessage += MessageHandler_ReceivedMessage;
		}

		private void MessageHandler_ReceivedMessage(object sender, MessageEventArgs e) {
			var deviceId = e.DeviceId;

			RedNetConMonDevice[] conMonDevices;
			// The lookup and array snapshot happen under the base lock, and forwarding runs after
			// the lock is released, on the copied array.
			lock( m_lock ) {
				var allDevices = DeviceRegistry.Instance.GetDevices( deviceId );
				conMonDevices = allDevices?.OfType<RedNetConMonDevice>().ToArray();
				if( conMonDevices == null || !conMonDevices.Any() ) {
					this.TraceEvent( TraceEventType.Warning, $"RedNetConMonMessagingGateway.MessageHandler_ReceivedMessage({deviceId}): no known device to forward instruction to." );
					return;
				}
			}

			foreach( var conMonDevice in conMonDevices ) {
				TraceEvent( TraceEventType.Verbose, $"RedNetConMonMessagingGateway.MessageHandler_ReceivedMessage({deviceId}): forwarding instruction to {conMonDevice}." );

				// Other message types are traced as forwarded but go no further. A unit-change
				// message is also skipped unless its args carry the typed body.
				if( e.Header.Type == Implementation.Constants.Type.UnitChange ) {
					if( e is UnitChangeMessageEventArgs unitChangeMessage ) {
						conMonDevice.ProcessUnitChangeMessage( unitChangeMessage.Body );
					}
				}
			}
		}

		protected override DeviceController BuildDeviceController( Client conMonClient ) {
			PriroraAssert.Assert( conMonClient != null );
			var deviceController = new DeviceController( conMonClient );
			return deviceController;
		}

		protected override ConMonDevice BuildConMonDevice( DeviceConstructionArguments constructionArguments, DeviceController deviceController ) {
			PriroraAssert.Assert( deviceController != null );
			var conMonDevice = new RedNetConMonDevice( constructionArguments, deviceController );
			return conMonDevice;
		}
	}
}
