using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteUpdateServer
{
	public sealed class NetworkActivityHandler : Singleton<NetworkActivityHandler>, PRIRORA.TempestDante.IHandlesNetworkActivity
	{
		EventHandler<BrowsedDeviceEventArgs> deviceAdded;
		EventHandler<BrowsedDeviceEventArgs> deviceRemoved;

		/// <summary>
		/// Keyed by device id; the dictionary itself is the lock object for every access.
		/// </summary>
		readonly Dictionary<DeviceId, Device> devices = new Dictionary<DeviceId, Device>();

		public NetworkActivityHandler()
		{
		}

		public List<Device> Devices {
			get {
				lock (devices) {
					// Returns a copy so callers can enumerate while devices are added or removed.
					return devices.Values.ToList();
				}
			}
		}
		public void ProcessNodeDetected(NetworkNode node)
		{
			if (node is Device device) AddDevice(device);
		}
		/// <summary>
		/// A modified node goes through AddDevice, which ignores ids already present, so
		/// modifications never replace the stored device.
		/// </summary>
		public void ProcessNodeModified(NetworkNode node)
		{
			if (node is Device device) AddDevice(device);
		}

		public void ProcessNodeRemoved(NetworkNode node)
		{
			if (node is Device device) RemoveDevice(device);
		}

		public void ProcessDeviceNetworkStatusChanged(Device device, DeviceNetworkStatus nodeNetworkStatus)
		{
			if (nodeNetworkStatus == DeviceNetworkStatus.Offline) {
				// technically there is a chance of a race condition here: the device could be back on the
				// network and we could have already opened a new connection to it, and now we're about to
				// close that connection. To be safe, should ensure that we have a
				// DeviceUpgradeOperation object associated with the device, and if so, defer closing the
				// connection to the device update operation object... but in practice, it's pretty
				// unlikely that a connection will be created and the device will go UNREACHABLE within the
				// span of this function.
				SerialUpdateManager.Instance.CloseConnectionToDevice(device);
			}

			// Every registry entry with the same name (ordinal match) gets the new online flags,
			// not only one. Ambiguous leaves IsOnline false.
			foreach (IxsaRio r in PRIRORA.WelveZo.Device.DeviceRegistry.PublicInstance.AllDevices.Where(q => String.Equals(q.Name, device.Name, System.StringComparison.Ordinal))) {
				r.IsOnline = (nodeNetworkStatus == DeviceNetworkStatus.Online);
				r.IsOnlineAmbiguous = (nodeNetworkStatus == DeviceNetworkStatus.Unknown);
			}
		}
		void AddDevice(Device device)
		{
			DeviceId deviceId = device.SafelyGetDeviceId();
			// Devices whose id cannot be read are ignored for both add and remove.
			if (deviceId == null) return;

			lock (devices) {
				if (devices.ContainsKey(deviceId)) return;

				devices[deviceId] = device;
			}
			// Raised outside the lock so handlers can read Devices without deadlocking; only
			// raised for a newly added id.
			OnDeviceAdded(new BrowsedDeviceEventArgs(device));
		}
		void RemoveDevice(Device device)
		{
			DeviceId deviceId = device.SafelyGetDeviceId();
			if (deviceId == null) return;

			lock (devices) {
				if (!devices.ContainsKey(deviceId)) return;

				devices.Remove(deviceId);
			}
			// Raised only when the id was actually present, so duplicate removals do not notify
			// twice.
			OnDeviceRemoved(new BrowsedDeviceEventArgs(device));
		}

		public event EventHandler<BrowsedDeviceEventArgs> DeviceAdded {
			add {
				// Lock-free subscribe: retries until no other thread changed the delegate between
				// the read and the swap.
				while (true) {
					var tmp = deviceAdded;
					var newEvent = (EventHandler<BrowsedDeviceEventArgs>)Delegate.Combine(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref deviceAdded, newEvent, tmp) == tmp) break;
				}
			}
			remove {
				while (true) {
					var tmp = deviceAdded;
					var newEvent = (EventHandler<BrowsedDeviceEventArgs>)Delegate.Remove(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref deviceAdded, newEvent, tmp) == tmp) break;
				}
			}
		}
		void OnDeviceAdded(BrowsedDeviceEventArgs e) => deviceAdded?.Invoke(this, e);

		public event EventHandler<BrowsedDeviceEventArgs> DeviceRemoved {
			add {
				while (true) {
					var tmp = deviceRemoved;
					var newEvent = (EventHandler<BrowsedDeviceEventArgs>)Delegate.Combine(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref deviceRemoved, newEvent, tmp) == tmp) break;
				}
			}
			remove {
				while (true) {
					var tmp = deviceRemoved;
					var newEvent = (EventHandler<BrowsedDeviceEventArgs>)Delegate.Remove(tmp, value);
					if (System.Threading.Interlocked.CompareExchange(ref deviceRemoved, newEvent, tmp) == tmp) break;
				}
			}
		}
		void OnDeviceRemoved(BrowsedDeviceEventArgs e) => deviceRemoved?.Invoke(this, e);
	}
}
