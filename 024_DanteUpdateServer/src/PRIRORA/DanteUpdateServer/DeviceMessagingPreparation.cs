/*
 * Keeps the messaging gateway in step with the devices browsed on the network. When the shared
 * instance is constructed it subscribes to the NetworkActivityHandler singleton's add and remove
 * events. For each added device it builds and composes a messaging device, and it closes and
 * removes that device when it leaves. Configuring needs a ConMon client, which arrives later
 * through IRequiresConMonClient.SetConMonClient; a device added before then makes
 * ConfigureDeviceForMessaging throw inside the event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.SerialUpdate;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Client = PRIRORA.DanteDotNet.ConMon.Client;
using Version = PRIRORA.WelveZo.Version;

namespace PRIRORA.DanteUpdateServer
{
	/// <summary>
	/// Configures devices for messaging when they appear on the network and cleans up resources when they are removed.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IRequiresConMonClient))]
	internal sealed class DeviceMessagingPreparation : IRequiresConMonClient
	{
		private static readonly SeverityTraceSource TRACE_SOURCE = new SeverityTraceSource("IxsaRioMessagingPreparation");

		[ImportingConstructor]
		private DeviceMessagingPreparation()
		{
			Singleton<NetworkActivityHandler>.Instance.DeviceAdded += OnDeviceAdded;
			Singleton<NetworkActivityHandler>.Instance.DeviceRemoved += OnDeviceRemoved;
		}

		/// <summary>
		/// Configures the specified device for messaging and composes it.  Does nothing if already composed.
		/// </summary>
		private void ConfigureDeviceForMessaging(Device browsingDevice)
		{
			PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");
			TRACE_SOURCE.TraceEvent(TraceEventType.Information, 0, "ConfigureDeviceForMessaging({0}).", browsingDevice);
			// The field is read once into a local, so a SetConMonClient call during configuration
			// cannot swap the client between the null check and its use.
			Client conMonClient = this.conMonClient;
			if (conMonClient == null)
				throw new InvalidOperationException("No ConMon Client has been set.");
			DeviceId deviceId = browsingDevice.SafelyGetDeviceId();
			if (deviceId == null)
			{
				TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0, "ConfigureDeviceForMessaging({0}) failed to obtain valid ID from device.", browsingDevice);
				return;
			}
			// The gateway builds the device from PriroraDeviceConstructionArguments.
			var arguments = new PriroraDeviceConstructionArguments(browsingDevice.Name, conMonClient, GetSupportedDeviceContracts(browsingDevice), this);
			{
				IxsaRio device = SerialUpdateManager.Instance.MessagingGateway.BuildOnlineDevice(deviceId, arguments) as IxsaRio;
				// Null covers both a failed build and a result that is not an IxsaRio.
				if (device == null)
				{
					TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0, "ConfigureDeviceForMessaging({0}) failed to configure remote device.", browsingDevice);
					return;
				}

				// A device that is already composed is left untouched, so a repeated add event
				// neither recomposes it nor refreshes its online flags below.
				if (device.ComponentLookup.IsComposed)
					return;

				// ToDictionary throws on duplicate keys, so every component from GetComponents
				// needs a distinct Id.
				device.Compose(GetComponents().ToDictionary(component => component.Id, component => component));

				var networkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(browsingDevice);
				// Online gives IsOnline true and IsOnlineAmbiguous false, Unknown gives false and
				// true, and any other status leaves both false.
				device.IsOnline = (networkStatus == NodeNetworkStatus.Online);
				device.IsOnlineAmbiguous = (networkStatus == NodeNetworkStatus.Unknown);
			}
		}

		/// <summary>
		/// Gets all of the Dante-specific PRIRORA device components provided by this assembly.
		/// </summary>
		/// <returns>The provided component instances.</returns>
		private static IEnumerable<IxsaRioComponent> GetComponents()
		{
			yield return new global::DanteUpdateServer.DeviceProtectModeComponent();
			yield return new SerialDataStreamComponent();
		}

		/// <summary>
		/// Identifies the contracts handled by the connected device.
		/// </summary>
		private HashSet<Version> GetSupportedDeviceContracts(Device browsingDevice)
		{
			PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");
			var handler = ProgrammableDeviceHandlerRegistry.Instance.All.OfType<DanteProgrammableDeviceHandler>().FirstOrDefault(h => h.HandlesDevice(browsingDevice));
			if (handler == null)
			{
				TRACE_SOURCE.TraceEvent(TraceEventType.Warning, 0, "No handler available for {0}; supported device contracts can not be set.", browsingDevice);
				// An empty set still lets the device be configured, just with no contract
				// versions.
				return new HashSet<Version>();
			}
			return new HashSet<Version>(handler.SupportedDeviceContractVersions);
		}

		/// <summary>
		/// Closes the connection to the identified device and removes it from the messaging gateway.
		/// </summary>
		private void DeconfigureDeviceForMessaging(Device browsingDevice)
		{
			PriroraAssert.Assert(browsingDevice != null, "browsingDevice != null");
			DeviceId deviceId = browsingDevice.SafelyGetDeviceId();
			if (deviceId == null)
			{
				TRACE_SOURCE.TraceEvent(TraceEventType.Error, 0, "DeconfigureDeviceForMessaging({0}) failed to obtain valid ID from device.", browsingDevice);
				return;
			}
			// The connection is closed before the gateway entry is removed; when no ID can be
			// read, neither step runs.
			SerialUpdateManager.Instance.CloseConnectionToDevice(browsingDevice);
			SerialUpdateManager.Instance.MessagingGateway.RemoveDevice(deviceId);
		}

		/// <summary>
		/// Stores the client without raising any event, so devices whose add event already failed
		/// are not configured afterwards.
		/// </summary>
		void IRequiresConMonClient.SetConMonClient(Client client)
		{
			conMonClient = client;
		}

		private Client conMonClient;

		private void OnDeviceAdded(object sender, BrowsedDeviceEventArgs e)
		{
			ConfigureDeviceForMessaging(e.Device);
		}

		private void OnDeviceRemoved(object sender, BrowsedDeviceEventArgs e)
		{
			DeconfigureDeviceForMessaging(e.Device);
		}
	}
}
