/*
 * Reconciles registered Dante drivers with fresh browse results for one device.
 * UpdateExistingDeviceDrivers looks up the drivers matching the browsed properties, deletes
 * incompatible ones not yet browsed and flags failure for those already browsed, then passes the
 * matching drivers to IntegrateIntoEnvironment. That step refreshes an already browsed driver with
 * GenerateOutline or builds its environment objects through the imported integrator, then syncs
 * name and network status from the browse data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    /// <summary>
    /// One shared MEF instance; its integrator and component manager are filled in by property
    /// import.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    sealed class BrowsedDeviceDriversUpdater
    {
        [Import]
        private DeviceDriverIntegrator DeviceDriverIntegrator
        {
            get { return _driverIntegrator; }
            set { _driverIntegrator = value; }
        }

        [Import]
        private ComponentManager DeviceDriverDestroyer
        {
            get { return _driverDestroyer; }
            set { _driverDestroyer = value; }
        }

        /// <summary>
        /// Only warnings and more severe events are traced by default.
        /// </summary>
        private static readonly TraceSource _traceSource = new SeverityTraceSource(
            "TempestDante.IODevice.BrowseHandling.BrowsedDeviceDriversUpdater", SourceLevels.Warning);
        /// <summary>
        /// Updates the existing (i.e. registered) Dante Device Drivers based on their corresponding BrowsedDeviceProperties
        /// </summary>
        /// <param name="browsedDeviceProperties">The BrowsedDeviceProperties instance containing up-to-date 
        /// information from Dante browsing</param>
        /// <param name="updated">Set to true if the update was successful, otherwise, set to false.</param>
        public HashSet<DanteDeviceDriver> UpdateExistingDeviceDrivers(
            BrowsedDeviceProperties browsedDeviceProperties, out bool updated)
        {
            // Stays true unless an incompatible driver cannot be removed because it has already
            // been browsed.
            updated = true;

            HashSet<DanteDeviceDriver> incompatibleNames;
            var existingDeviceDrivers = DeviceDriverLookup.Instance.GetDeviceDrivers(
                browsedDeviceProperties, out incompatibleNames);
            if (incompatibleNames != null)
            {
                foreach (var deviceDriver in incompatibleNames)
                {
                    if (deviceDriver.HasBeenBrowsed)
                    {
                        _traceSource.TraceEvent(TraceEventType.Error, 0,
                            "UpdateExistingDeviceDrivers({0}): incompatible resolved driver {1} "
                            + "has been browsed, so can not be removed; it's not safe to create new drivers.",
                            browsedDeviceProperties, deviceDriver);
                        updated = false;
                    }
                    else
                    {
                        _traceSource.TraceEvent(TraceEventType.Warning, 0,
                            "UpdateExistingDeviceDrivers({0}): deleting incompatible resolved driver {1}.",
                            browsedDeviceProperties, deviceDriver);
                        // An incompatible driver never browsed is handed to GenerateAspect on the
                        // component manager, the step the warning above reports as deletion.
                        DeviceDriverDestroyer.GenerateAspect(deviceDriver);
                    }
                }
            }
            // Runs even when updated is false, so the matching drivers are refreshed and returned
            // regardless.
            IntegrateIntoEnvironment(existingDeviceDrivers, browsedDeviceProperties);
            return existingDeviceDrivers;
        }

        private void IntegrateIntoEnvironment(
            IEnumerable<DanteDeviceDriver> existingHardwareDeviceDrivers, BrowsedDeviceProperties browsedDeviceProperties)
        {
            // If the Dante device for this id cannot be found, each driver receives the default
            // network status.
            var networkStatus = default(NodeNetworkStatus);
            var node = browsedDeviceProperties.DeviceId.GetDevice();
            if (node != null)
            {
                networkStatus = Browser.GetNetworkNodeNetworkStatus(node);
            }
            foreach (var deviceDriver in existingHardwareDeviceDrivers)
            {
                // Compared with the driver's name before the outline or environment step runs.
                var renamed = !deviceDriver.Name.Equals(browsedDeviceProperties.Name);
                if (deviceDriver.HasBeenBrowsed)
                {
                    deviceDriver.GenerateOutline(browsedDeviceProperties);
                }
                else
                {
                    DeviceDriverIntegrator.CreateDeviceDriverEnvironmentObjects(deviceDriver, browsedDeviceProperties);
                }

                // A browsed name replaces the driver's only when they differ and the driver is not
                // applying its own current name, so a pending local rename is not overwritten.
                if (renamed && !deviceDriver.IsApplyingName(deviceDriver.Name))
                {
                    deviceDriver.Name = browsedDeviceProperties.Name;
                }
                // Once the browse data reports the name being applied, the pending rename is
                // cleared.
                if (deviceDriver.IsApplyingName(browsedDeviceProperties.Name))
                    deviceDriver.ClearApplyingName();
                deviceDriver.NodeNetworkStatus = networkStatus;
            }
        }

        private DeviceDriverIntegrator _driverIntegrator;
        private ComponentManager _driverDestroyer;
    }
}
