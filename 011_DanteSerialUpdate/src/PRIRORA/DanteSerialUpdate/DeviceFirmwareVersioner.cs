using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DanteFacade;
using DanteFacade.Browsing;
using DanteSerialUpdate;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteSerialUpdate
{
	/// <summary>
	///     MEF part which listens for Dante devices coming and going on the network and issues queries to determine the
	///     serial update firmware version running on them. Clients who are interested this information subscribe to its
	///     events.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public sealed class DeviceFirmwareVersioner
	{
		/// <summary>
		/// Immutable snapshot of one device's query outcome; a new instance replaces the old one on
		/// every state change rather than being mutated.
		/// </summary>
		public class FirmwareVersionData
		{
			/// <summary>
			///     The <c>FirmwareVersionData</c> which represents a device with no firmware version and no additional
			///     status message.
			/// </summary>
			public static readonly FirmwareVersionData Empty = new FirmwareVersionData(0U, string.Empty);

			private readonly uint firmwareVersion;
			private readonly string status;

			/// <summary>
			///     Construct a <c>FirmwareVersionData</c>.
			/// </summary>
			/// <param name="firmwareVersion">Firmware version.</param>
			/// <param name="status">Status message.</param>
			public FirmwareVersionData(uint firmwareVersion, string status)
			{
				this.firmwareVersion = firmwareVersion;
				this.status = status;
			}

			/// <summary>
			///     Get the device serial update firmware version.
			/// </summary>
			public uint FirmwareVersion => firmwareVersion;

			/// <summary>
			///     Get a message about the device e.g. "no ConMon device".
			/// </summary>
			public string Status => status;
		}

		public const int NoVersion = 0;

		/// <summary>
		/// Guarded by locking on itself; every read and write of the map and of its
		/// DeviceVersionState entries happens under that lock.
		/// </summary>
		private readonly Dictionary<DeviceId, DeviceVersionState> deviceVersions = new Dictionary<DeviceId, DeviceVersionState>();
		private readonly DanteSerialDevicesManager serialPortProvider;
		private EventHandler firmwareVersionsChanged;
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DeviceFirmwareVersioner", SourceLevels.Information);

		[ImportingConstructor]
		private DeviceFirmwareVersioner(DanteSerialDevicesManager provider)
		{
			this.serialPortProvider = provider;
			// When the provider raises this event, devices still waiting for a first query are
			// picked up again in OnProviderChanged.
			this.serialPortProvider.IsReadyChanged += OnProviderChanged;
		}

		/// <summary>
		///     Get a copy of the <c>FirmwareVersionData</c> of each detected device.
		/// </summary>
		public Dictionary<DeviceId, FirmwareVersionData> VersionDataByDevice
		{
			get
			{
				lock (deviceVersions)
				{
					// Copies under the lock so callers can enumerate the result while query tasks
					// keep updating the live map.
					return (deviceVersions.ToDictionary(g => g.Key, g => g.Value.FirmwareVersionData));
				}
			}
		}

		/// <summary>
		///     When a Dante device is added, start determining its firmware version.
		/// </summary>
		/// <param name="device"><c>Device</c> to be added.</param>
		public void DeviceAdded(Device device)
		{
			var deviceId = PRIRORA.DanteDotNet.Browsing.DeviceExtensions.SafelyGetDeviceId(device);
			if (deviceId == null)
			{
				return;
			}

			lock (deviceVersions)
			{
				DeviceVersionState versionData;
				if (deviceVersions.TryGetValue(deviceId, out versionData))
				{
					// A query is already running for this device, so a repeated add must not start
					// a second one.
					if (versionData.VersionUpdateTask != null)
					{
						return;
					}
				}
				else
				{
					versionData = new DeviceVersionState
					{
						FirmwareVersionData = FirmwareVersionData.Empty,
						CancellationTokenSource = new CancellationTokenSource(),
						VersionUpdateTask = null
					};
					deviceVersions.Add(deviceId, versionData);
				}

				// If the provider is not ready, the entry stays Empty with no task;
				// OnProviderChanged starts the query later.
				if (serialPortProvider.IsReady)
				{
					versionData.VersionUpdateTask = Task.Run(() => QueryFirmwareVersion(deviceId), versionData.CancellationTokenSource.Token);
				}
			}
		}

		/// <summary>
		///     When a Dante device is removed, discard any associated datum.
		/// </summary>
		/// <param name="device">The removed <c>Device</c>.</param>
		public void DeviceRemoved(Device device)
		{
			var deviceId = PRIRORA.DanteDotNet.Browsing.DeviceExtensions.SafelyGetDeviceId(device);
			if (deviceId == null)
			{
				return;
			}

			var somethingChanged = false;

			lock (deviceVersions)
			{
				DeviceVersionState versionData;
				if (deviceVersions.TryGetValue(deviceId, out versionData))
				{
					if (versionData.VersionUpdateTask != null)
					{
						// Cancellation only stops a task that has not started yet; a running
						// QueryFirmwareVersion never checks the token and keeps going, but its
						// SetVersionData calls find no entry and do nothing.
						versionData.CancellationTokenSource.Cancel();
					}

					versionData.CancellationTokenSource.Dispose();

					// The event is raised outside the lock so handlers that read
					// VersionDataByDevice cannot deadlock against this lock.
					somethingChanged = deviceVersions.Remove(deviceId);
				}
			}

			if (somethingChanged)
			{
				OnFirmwareVersionsChanged();
			}
		}

		private void QueryFirmwareVersion(DeviceId deviceId)
		{
			var device = PRIRORA.DanteDotNet.Browsing.DeviceExtensions.GetDevice(deviceId);
			if (device == null)
			{
				SetVersionData(deviceId, new FirmwareVersionData(NoVersion, "Unable to find device."));
				return;
			}

			SetVersionData(deviceId, new FirmwareVersionData(NoVersion, "Waiting for ConMon device."));

			var timer = Stopwatch.StartNew();
			IxsaRio conMonDevice;
			// Polls about every second for up to roughly two seconds; the elapsed check runs
			// before each sleep, so the last sleep can push the wait a little past the limit.
			while ((conMonDevice = SerialUpdateManager.Instance.MessagingGateway.GetDevice(device)) == null && timer.ElapsedMilliseconds < 2000)
			{
				Thread.Sleep(1000);
			}

			if (conMonDevice == null)
			{
				SetVersionData(deviceId, new FirmwareVersionData(NoVersion, "Unable to find ConMon device."));
				return;
			}

			SetVersionData(deviceId, new FirmwareVersionData(NoVersion, "Waiting for device validation."));

			timer = Stopwatch.StartNew();
			// Same polling pattern with a one-minute limit for the device to become valid.
			while (!conMonDevice.State.IsValid && timer.ElapsedMilliseconds < 60000)
			{
				Thread.Sleep(1000);
			}

			if (!conMonDevice.State.IsValid)
			{
				SetVersionData(deviceId, new FirmwareVersionData(NoVersion, "Unable to validate device."));
				return;
			}

			var result = serialPortProvider.CheckCompatibility(device);

			if (result.SerialPort == null)
			{
				SetVersionData(deviceId, new FirmwareVersionData(NoVersion, result.PortOpenResult.ToDescription()));
				return;
			}

			var version = result.SerialPort.DeviceProxy.SoftwareVersionOnHardware;

			if (version != NoVersion)
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Detected PRIRORA firmware version {0} on Dante device \"{1}\".", version, result.SerialPort.DeviceProxy.DeviceId);
			}

			SetVersionData(deviceId, new FirmwareVersionData(version, string.Empty));

			lock (deviceVersions)
			{
				DeviceVersionState versionData;
				// Clears the task marker only on success; the early returns above leave
				// VersionUpdateTask set, so DeviceAdded will not retry that device until it is
				// removed and added again.
				if (deviceVersions.TryGetValue(PRIRORA.DanteDotNet.Browsing.DeviceExtensions.SafelyGetDeviceId(device), out versionData))
				{
					versionData.VersionUpdateTask = null;
				}
			}
		}

		private void SetVersionData(DeviceId deviceId, FirmwareVersionData firmwareVersionData)
		{
			var somethingChanged = false;

			// Setting data for a device already removed is a no-op and raises no event.
			lock (this.deviceVersions)
			{
				DeviceVersionState versionData;
				if (this.deviceVersions.TryGetValue(deviceId, out versionData))
				{
					versionData.FirmwareVersionData = firmwareVersionData;
					somethingChanged = true;
				}
			}

			if (somethingChanged)
			{
				OnFirmwareVersionsChanged();
			}
		}

		private void OnProviderChanged(object sender, EventArgs e)
		{
			lock (this.deviceVersions)
			{
				// Empty is compared by reference, so only entries never given a status by a query
				// match; any query outcome, even a failure status, replaces the reference and
				// excludes the entry.
				var outstandingWork = from i in this.deviceVersions
					where Equals(i.Value.FirmwareVersionData, FirmwareVersionData.Empty)
					      && i.Value.VersionUpdateTask == null
					select i;

				foreach (var matchingDevice in outstandingWork)
				{
					// These tasks get no cancellation token, unlike those started in DeviceAdded.
					matchingDevice.Value.VersionUpdateTask = Task.Run(() => QueryFirmwareVersion(matchingDevice.Key));
				}
			}
		}

		/// <summary>
		///     Event invoked when any device's firmware version has been determined.
		/// </summary>
		public event EventHandler FirmwareVersionsChanged
		{
			add
			{
				// Lock-free add: retries the combine until no other thread changed the delegate
				// between read and swap.
				var handler = firmwareVersionsChanged;
				EventHandler original;
				do
				{
					original = handler;
					var afterHandlerIsAdded = (EventHandler) Delegate.Combine(original, value);
					handler = Interlocked.CompareExchange(ref firmwareVersionsChanged, afterHandlerIsAdded, original);
				} while (!ReferenceEquals(handler, original));
			}
			remove
			{
				var handler = firmwareVersionsChanged;
				EventHandler original;
				do
				{
					original = handler;
					var afterHandlerIsRemoved = (EventHandler) Delegate.Remove(original, value);
					handler = Interlocked.CompareExchange(ref firmwareVersionsChanged, afterHandlerIsRemoved, original);
				} while (!ReferenceEquals(handler, original));
			}
		}

		private void OnFirmwareVersionsChanged()
		{
			// Reads the field once, so a concurrent unsubscribe cannot null it between the check
			// and the call.
			firmwareVersionsChanged?.Invoke(this, EventArgs.Empty);
		}

		private class DeviceVersionState
		{
			/// <summary>
			///     Get or set the last queried firmware version data for this device.
			/// </summary>
			public FirmwareVersionData FirmwareVersionData { get; set; }

			/// <summary>
			///     Get or set the cancellation source for the query in progress.
			/// </summary>
			public CancellationTokenSource CancellationTokenSource { get; set; }

			/// <summary>
			///     Get or set the task that is defined when a query is in progress.
			/// </summary>
			public Task VersionUpdateTask { get; set; }
		}
	}
}
