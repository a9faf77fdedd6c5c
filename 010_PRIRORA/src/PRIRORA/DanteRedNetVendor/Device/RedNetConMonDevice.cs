/*
 * Represents one RedNet device: it sends requests through a DeviceController and passes incoming
 * unit-change messages to an optional processor. Buffering is tracked as a set of caller tokens
 * under a lock, so the device counts as buffering while any token is held. Whenever the device id,
 * online state or online ambiguity changes, it asks for fresh status before running the base
 * handler.
 */
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Constants;
using System.Collections.Generic;

namespace PRIRORA.DanteRedNetVendor.Device {
	public class RedNetConMonDevice : ConMonDevice {
		private readonly DeviceController deviceController;
		private readonly object deviceContext;

		private IMessageProcessor messageProcessor;

		/// <summary>
		/// Adding the same token twice returns false. Buffering ends only when every distinct token
		/// has been removed.
		/// </summary>
		private readonly HashSet<object> bufferingTokens = new HashSet<object>();
		private readonly object bufferingLock = new object();

		internal RedNetConMonDevice( DeviceConstructionArguments constructionArguments, DeviceController deviceController )
			: base( constructionArguments ) {
			this.deviceController = deviceController;
			deviceContext = constructionArguments.DeviceContext;
		}

		public void SetMessageProcessor( IMessageProcessor messageProcessor ) {
			this.messageProcessor = messageProcessor;
		}

		public override bool IsBuffering {
			get {
				lock( bufferingLock ) {
					return bufferingTokens.Count != 0;
				}
			}
		}

		public override bool StartBuffering( object token ) {
			lock( bufferingLock ) {
				return bufferingTokens.Add( token );
			}
		}

		public override bool StopBuffering( object token ) {
			lock( bufferingLock ) {
				if( !bufferingTokens.Remove( token ) ) {
					return false;
				}
			}

			return true;
		}

		public void RequestDeviceState() {
			// A status request needs the device to be online and to have a valid id. A null
			// DeviceId counts as invalid.
			if( IsOnline && ( DeviceId?.IsValid ?? false ) ) {
				deviceController.RequestDeviceStatus( Name );
			}
		}

		/// <summary>
		/// Actions are dropped while the device is offline. Unlike status requests, no id check is
		/// made.
		/// </summary>
		public void SendDeviceAction( Command command ) {
			if( IsOnline ) {
				deviceController.SendDeviceAction( Name, command );
			}
		}

		public void SendDeviceCommand( Command command, short value ) {
			if( IsOnline ) {
				deviceController.SendDeviceCommand( Name, command, value );
			}
		}

		public void SendChannelCommand( Command command, byte channel, byte value ) {
			if( IsOnline ) {
				deviceController.SendChannelCommand( Name, command, channel, value );
			}
		}

		internal void ProcessUnitChangeMessage( UnitChangeMessage message ) {
			// If no processor has been set, the message is dropped.
			messageProcessor?.ProcessUnitChangeMessage( message );
		}

		protected override void OnDeviceIdChanged() {
			RequestDeviceState();
			base.OnDeviceIdChanged();
		}

		protected override void OnIsOnlineChanged() {
			RequestDeviceState();
			base.OnIsOnlineChanged();
		}

		protected override void OnIsOnlineAmbiguousChanged() {
			RequestDeviceState();
			base.OnIsOnlineAmbiguousChanged();
		}
	}
}
