using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice {
	/// <summary>
	///     Monitors the creation, update and deletion of <see cref="DanteDeviceDriver" />s.
	///     Determines which <see cref="BrowsedDeviceProperties" /> to use for construction or update of <see
	///      cref="DanteDeviceDriver" />s.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	sealed class BrowsedDeviceDriversUpdater {
		static readonly TraceSource traceSource =
			new SeverityTraceSource("TempestDante.IODevice.BrowseHandling.BrowsedDeviceDriversUpdater", SourceLevels.Warning);

		DeviceDriverIntegrator deviceDriverIntegrator;
		DeviceDriverDestroyer deviceDriverDestroyer;

		[Import]
		DeviceDriverIntegrator DeviceDriverIntegrator {
			get {
				return deviceDriverIntegrator;
			}
			set {
				deviceDriverIntegrator = value;
			}
		}

		[Import]
		DeviceDriverDestroyer DeviceDriverDestroyer {
			get {
				return deviceDriverDestroyer;
			}
			set {
				deviceDriverDestroyer = value;
			}
		}

		/// <summary>
		/// Returns the drivers matched to these properties and reports through isBuilding whether
		/// new drivers may be built. isBuilding ends false if any incompatible driver has already
		/// been browsed, because that driver cannot be removed.
		/// </summary>
		public HashSet<DanteDeviceDriver> UpdateExistingDeviceDrivers(BrowsedDeviceProperties browsedDeviceProperties, out bool isBuilding) {
			isBuilding = true;

			HashSet<DanteDeviceDriver> existingDeviceDrivers =
				DeviceDriverLookup.Instance.GetDeviceDrivers(browsedDeviceProperties, out HashSet<DanteDeviceDriver> incompatibleDeviceDrivers);

			// A null set means the lookup found no incompatible drivers, so the loop is skipped.
			if (incompatibleDeviceDrivers != null) {
				foreach (DanteDeviceDriver deviceDriver in incompatibleDeviceDrivers) {
					if (deviceDriver.HasBeenBrowsed) {
						traceSource.TraceEvent(TraceEventType.Error, 0,
							"UpdateExistingDeviceDrivers({0}): incompatible resolved driver {1} has been browsed, so can not be removed; it's not safe to create new drivers.",
							new object[] { browsedDeviceProperties, deviceDriver });
						// Keep looping after this so the remaining incompatible drivers that have
						// not been browsed are still destroyed.
						isBuilding = false;
					}
					else {
						traceSource.TraceEvent(TraceEventType.Warning, 0,
							"UpdateExistingDeviceDrivers({0}): deleting incompatible resolved driver {1}.",
							new object[] { browsedDeviceProperties, deviceDriver });
						// Destroy the driver; GetDeviceDrivers() should see this
						// & resolve properly for the next pass (i.e. compatible
						// drivers exist or we start over.)
						DeviceDriverDestroyer.TearDownDeviceDriver(deviceDriver);
					}
				}
			}

			// Runs even when building is refused, so matched drivers still receive the new
			// properties and network status.
			ManageProperties(existingDeviceDrivers, browsedDeviceProperties);

			return existingDeviceDrivers;
		}

		/// <summary>
		///     Update the supplied <see cref="DanteDeviceDriver" /> objects with the supplied <see
		///      cref="BrowsedDeviceProperties" />
		///     and <see cref="Device" />'s DeviceNetworkStatus.
		///     The &lt;existingDeviceDrivers> <see cref="DanteDeviceDriver" /> are all expected to have been
		///     resolved as either compatible or incompatible based on their supplied DeviceProperties vs. the
		///     supplied &lt;browsedDeviceProperties>.
		/// </summary>
		/// <param name="existingDeviceDrivers"></param>
		/// <param name="browsedDeviceProperties"></param>
		void ManageProperties(IEnumerable<DanteDeviceDriver> existingDeviceDrivers, BrowsedDeviceProperties browsedDeviceProperties) {
			// Stays at the default (Unknown) when the device id no longer resolves to a Device.
			NodeNetworkStatus deviceNetworkStatus = default(NodeNetworkStatus);
			Device device = browsedDeviceProperties.DeviceId.GetDevice();

			if (device != null) {
				deviceNetworkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(device);
			}

			foreach (DanteDeviceDriver existingDeviceDriver in existingDeviceDrivers) {
				// Record pretty-CST naming changes
				bool isNameDownloaded = !existingDeviceDriver.Name.Equals(browsedDeviceProperties.Name);

				// If this device has already been browsed, it is deemed to be
				// a single unique instance and no alterations should be made to
				// its DeviceProperties. If this device has not yet been browsed,
				// it should already have been resolved as compatible or
				// incompatible; if compatible, use the new browsedDeviceProperties.
				if (existingDeviceDriver.HasBeenBrowsed) {
					// A browsed driver is treated as one unique instance, so its DeviceProperties
					// go through PrintSelection and are never reintegrated.
					existingDeviceDriver.UpdateBrowsedProperties(browsedDeviceProperties);
				}
				else {
					DeviceDriverIntegrator.CreateDeviceDriverEnvironmentObjects(existingDeviceDriver, browsedDeviceProperties);
				}

				// Name logic:
				//    The name may have already been updated by the console, in
				//    which case we do not want to overwrite the value!
				//    So: if the name has been downloaded and the deviceproperty
				//    name is not the same as the existing name and it wasn't
				//    being applied ...
				//    In other words: only update the name for a name which has
				//    changed but was _not_ requested as a write operation.

				if (isNameDownloaded && !existingDeviceDriver.IsApplyingName(existingDeviceDriver.Name)) {
					existingDeviceDriver.Name = browsedDeviceProperties.Name;
				}

				// If name was being applied, stop
				if (existingDeviceDriver.IsApplyingName(browsedDeviceProperties.Name)) {
					existingDeviceDriver.ClearApplyingName();
				}

				// Update the deviceNetworkStatus
				existingDeviceDriver.NodeNetworkStatus = deviceNetworkStatus;
			}
		}
	}

	/// <summary>
	/// Shared part that turns browse events into driver updates or builds, queued on
	/// DeviceIntegrationQueue.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	sealed class BrowsedDeviceHandler {
		static readonly TraceSource traceSource =
			new SeverityTraceSource("TempestDante.IODevice.BrowseHandling.BrowsedDeviceHandler", SourceLevels.Information);

		readonly BrowsedDeviceDriversUpdater browsedDeviceDriversUpdater;
		readonly BrowsedDeviceDriverBuilder deviceDriverBuilder;

		[ImportingConstructor]
		internal BrowsedDeviceHandler(BrowsedDeviceDriversUpdater browsedDeviceDriversUpdater, BrowsedDeviceDriverBuilder deviceDriverBuilder) {
			this.browsedDeviceDriversUpdater = browsedDeviceDriversUpdater;
			this.deviceDriverBuilder = deviceDriverBuilder;
		}

		/// <summary>
		///     Notify this class that the <see cref="browsedDevice" /> may have changed:
		///     its name, its IP address, etc.
		/// </summary>
		/// <param name="browsedDevice"></param>
		public void HandleDeviceBrowsed(Device browsedDevice) {
			// Get BrowsedDeviceProperties object, aborting if it doesn't have all the info we need.
			PriroraAssert.Assert(browsedDevice != null, "browsedDevice != null");
			// Returns null while browsing still lacks required properties; a later detected or
			// modified event retries.
			BrowsedDeviceProperties browsedDeviceProperties = BrowsedDeviceProperties.Create(browsedDevice);

			if (browsedDeviceProperties == null) {
				traceSource.TraceEvent(TraceEventType.Verbose, 0,
					"UpdateOrBuildDeviceDrivers({0}): Browsing has not provided all required properties; aborting update/build.",
					new object[] { browsedDevice });
				return;
			}
			// BUGFIX:
			//		Because DeviceIntegrationQueue has some delay in it, and since we pull drivers from the lookup library
			//			by Dante Name, this update should not be deferred, or we run the risk that some other check of Names
			//			will use the old naming!
			//		So: only deferring the UpdateOrBuildDeviceDrivers until after the device is created and published to the
			//			list of browsedDevices.

			DeviceIntegrationQueue.Instance.EnqueueAction(() => UpdateOrBuildDeviceDrivers(browsedDevice, browsedDeviceProperties));
		}

		/// <summary>
		/// Only looks up drivers by the device's current Name. Drivers registered under another
		/// name keep their old status.
		/// </summary>
		public void UpdateDeviceNetworkStatus(Device browsedDevice, DeviceNetworkStatus deviceNetworkStatus) {
			foreach (DanteDeviceDriver driver in DeviceDriverLookup.Instance.GetDeviceDrivers(browsedDevice.Name, false)) {
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "Updating device driver {0} with device network status {1}",
					new object[] { driver, deviceNetworkStatus });
				driver.NodeNetworkStatus = (NodeNetworkStatus)deviceNetworkStatus;
			}
		}

		/// <summary>
		/// Runs on the integration queue. Existing drivers are always updated first, and building
		/// depends on that step's verdict.
		/// </summary>
		void UpdateOrBuildDeviceDrivers(Device browsedDevice, BrowsedDeviceProperties browsedDeviceProperties) {
			traceSource.TraceEvent(TraceEventType.Verbose, 0, "UpdateOrBuildDeviceDrivers({0})", new object[] { browsedDevice });

			// First ...
			//      Update existing drivers whose device properties match the device being browsed/updated, but ...
			//          Throw out existing drivers whose DeviceIds match, but other properties do not

			bool canAddDrivers;
			HashSet<DanteDeviceDriver> deviceDrivers = browsedDeviceDriversUpdater.UpdateExistingDeviceDrivers(browsedDeviceProperties, out canAddDrivers);

			// An incompatible driver that was browsed still exists, so new drivers could conflict
			// with it and none are built.
			if (!canAddDrivers) {
				traceSource.TraceEvent(TraceEventType.Verbose, 0,
					"UpdateOrBuildDeviceDrivers({0}): Prohibited from building new driver(s) for {1}.",
					new object[] { browsedDevice, browsedDeviceProperties });
				return;
			}

			// Then ...
			//      Create new driver(s) for the device if $needed
			HashSet<DanteDeviceDriver> builtDeviceDrivers = BuildNewDeviceDrivers(browsedDeviceProperties, deviceDrivers);

			traceSource.TraceEvent(TraceEventType.Verbose, 0, "UpdateOrBuildDeviceDrivers({0}): Built {1} driver(s) for {2}.",
				new object[] { browsedDevice, builtDeviceDrivers.Count, browsedDeviceProperties });
		}

		/// <summary>
		///     given a set of DeviceProperties that point to some (or all) the unique
		///     behaviors of an existing Dante products, determine how many DeviceDrivers
		///     should exist.
		///     Specifically:
		///     how many sendType:[tx|rx] or rxType:[Dante|AES67] devices should exist?
		///     non_zero number == DeviceModel::(Tx|Rx)Generic(.*?)
		///     ... which yields a DeviceModelId that corresponds to TraditionalModels
		/// </summary>
		HashSet<DanteDeviceDriver> BuildNewDeviceDrivers(BrowsedDeviceProperties browsedDeviceProperties, HashSet<DanteDeviceDriver> existingDeviceDrivers) {
			PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
			PriroraAssert.Assert(existingDeviceDrivers != null, "existingDeviceDrivers != null");

			// One entry per driver type; the builder is asked only for types not already present.
			// With no existing drivers, every type counts as new.
			HashSet<Type> driverTypes = new HashSet<Type>(existingDeviceDrivers.Select(c => c.GetType()));

			bool IsTypeAfresh(Type driverType) => !driverTypes.Contains(driverType);

			// The predicate keeps the builder from duplicating a driver type that already exists
			// for this device.
			return deviceDriverBuilder.BuildDriverForBrowsedDevice(browsedDeviceProperties, IsTypeAfresh);
		}
	}

	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export]
	sealed class BrowsedDeviceNetworkActivityHandler : IHandlesNetworkActivity {
		readonly BrowsedDeviceHandler browsedDeviceHandler;

		[ImportingConstructor]
		BrowsedDeviceNetworkActivityHandler(BrowsedDeviceHandler browsedDeviceHandler) {
			this.browsedDeviceHandler = browsedDeviceHandler;
		}

		/// <summary>
		/// Both detection and modification go through the same upsert path; nodes that are not
		/// devices are ignored.
		/// </summary>
		void IHandlesNetworkActivity.ProcessNodeDetected(NetworkNode node) {
			if (node is Device device) {
				browsedDeviceHandler.HandleDeviceBrowsed(device);
			}
		}

		void IHandlesNetworkActivity.ProcessNodeModified(NetworkNode node) {
			if (node is Device device) {
				browsedDeviceHandler.HandleDeviceBrowsed(device);
			}
		}

		/// <summary>
		/// Removal does nothing here, so drivers of removed devices are left as they are.
		/// </summary>
		void IHandlesNetworkActivity.ProcessNodeRemoved(NetworkNode node) {
		}

		void IHandlesNetworkActivity.ProcessDeviceNetworkStatusChanged(Device device, DeviceNetworkStatus deviceNetworkStatus) {
			browsedDeviceHandler.UpdateDeviceNetworkStatus(device, deviceNetworkStatus);
		}
	}
}
