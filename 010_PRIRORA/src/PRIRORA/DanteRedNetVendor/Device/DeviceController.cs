/*
 * Turns device requests into control messages and hands each one to the monitoring client given at
 * construction. Every method builds its payload through the shared MessageComposer instance,
 * passing its own method name and the target device name. It wraps the payload in a
 * TxMessageRequest and asks the client to send it, with the second argument always false.
 */
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Constants;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRedNetVendor.Device {
	public sealed class DeviceController {
		private readonly Client conMonClient;

		internal DeviceController( Client conMonClient ) {
			// Every send path uses this one client, and no method checks it for null again.
			PriroraAssert.Assert( conMonClient != null, "conMonClient != null" );
			this.conMonClient = conMonClient;
		}

		internal void RequestDeviceStatus(string deviceName) {
			var txMessageRequest = new TxMessageRequest( MessageComposer.Instance.ComposeStatusRequest( "RequestDeviceStatus", deviceName ) );
			this.conMonClient.RequestSendControlMessage( txMessageRequest, false );
		}

		internal void SendDeviceAction(string deviceName, Command command) {
			var txMessageRequest = new TxMessageRequest( MessageComposer.Instance.ComposeDeviceAction( command, "SendDeviceAction", deviceName ) );
			this.conMonClient.RequestSendControlMessage( txMessageRequest, false );
		}

		/// <summary>
		/// The value is a short, so a device command carries a value from -32768 to 32767.
		/// </summary>
		internal void SendDeviceCommand(string deviceName, Command command, short value) {
			var txMessageRequest = new TxMessageRequest( MessageComposer.Instance.ComposeDeviceCommand( command, value, "SendDeviceCommand", deviceName ) );
			this.conMonClient.RequestSendControlMessage( txMessageRequest, false );
		}

		/// <summary>
		/// Channel and value are both bytes, so each one is limited to 0–255 by its type.
		/// </summary>
		internal void SendChannelCommand(string deviceName, Command command, byte channel, byte value) {
			var txMessageRequest = new TxMessageRequest( MessageComposer.Instance.ComposeChannelCommand( command, channel, value, "SendChannelCommand", deviceName ) );
			this.conMonClient.RequestSendControlMessage( txMessageRequest, false );
		}
	}
}
