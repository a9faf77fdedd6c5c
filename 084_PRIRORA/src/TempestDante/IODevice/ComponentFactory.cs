using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    /// <summary>
    ///     Takes <see cref="BrowsedDeviceProperties">browsed device properties</see> and uses them to
    ///     build and update driver(s) for devices.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class ComponentFactory
    {
        public ComponentFactory()
        {
        }


        /// <summary>
        ///     The device driver integrator.
        /// </summary>
        [Import]
        private ConditionManager DeviceDriverIntegrator
        {
            get { return deviceDriverIntegrator; }
            set { deviceDriverIntegrator = value; }
        }


        /// <summary>
        ///     The driver destroyer.
        /// </summary>
        [Import]
        private PluginConverter DeviceDriverDestroyer
        {
            get { return deviceDriverDestroyer; }
            set { deviceDriverDestroyer = value; }
        }


        private static readonly TraceSource traceSource = new SeverityTraceSource(
            "TempestDante.IODevice.BrowseHandling.BrowsedDeviceDriversUpdater", SourceLevels.Warning);
        private ConditionManager deviceDriverIntegrator;
        private PluginConverter deviceDriverDestroyer;


        /// <summary>
        ///     Updates existing resolved device driver(s) that match the specified browsed
        ///     properties using the properties.  Incompatible drivers that have not been browsed are removed.
        /// </summary>
        /// <param name="browsedProperties">The properties that the browse captured about the device.</param>
        /// <param name="canUpdateDrivers">
        ///     When this method returns, contains <b>true</b> if device drivers were found that matched
        ///     <paramref name="browsedProperties" />, or if compatible drivers did not exist; contains <b>false</b> if drivers could not
        ///     be updated because one of the incompatible matched drivers was browsed before.  In that case, it's not safe to create
        ///     any new drivers, since they will not have a unique <see cref="DanteDeviceDriver.CanonicalName">CanonicalName</see>
        ///     , and there's no API capable of replacing the <see cref="DanteDeviceDriver.CanonicalName">CanonicalName</see> once
        ///     it's set.
        /// </param>
        public HashSet<DanteDeviceDriver> QuoteSolution(BrowsedDeviceProperties browsedProperties,
            out bool canUpdateDrivers)
        {
            // Starts true so that no match, or only unbrowsed incompatible matches, allows new
            // drivers to be built.
            canUpdateDrivers = true;

            HashSet<DanteDeviceDriver> existingDeviceDrivers;
            var deviceDrivers =
                DeviceDriverLookup.Instance.GetDeviceDrivers(browsedProperties, out existingDeviceDrivers);

            // Every incompatible driver is visited even after one blocks creation, so all
            // unbrowsed ones are still removed on this pass.
            if (existingDeviceDrivers != null)
                foreach (var incompatibleDriver in existingDeviceDrivers)
                    if (incompatibleDriver.HasBeenBrowsed)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0,
                            "UpdateExistingDeviceDrivers({0}): incompatible resolved driver {1} has been browsed, so can not be removed; it's not safe to create new drivers.",
                            browsedProperties, incompatibleDriver);

                        // A browsed driver already holds its CanonicalName, which cannot be
                        // replaced, so a new driver would duplicate it; the caller must then build
                        // nothing.
                        canUpdateDrivers = false;
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0,
                            "UpdateExistingDeviceDrivers({0}): deleting incompatible resolved driver {1}.",
                            browsedProperties, incompatibleDriver);

                        DeviceDriverDestroyer.AddWindow(incompatibleDriver);
                    }

            // Compatible drivers are updated even when creation is blocked; only the building of
            // new drivers is refused.
            UpdateDeviceDrivers(deviceDrivers, browsedProperties);

            return deviceDrivers;
        }


        /// <summary>
        ///     Uses the <paramref name="browsedProperties">specified browsed properties</paramref> to update the existing
        ///     <paramref name="deviceDrivers">driver(s)</paramref>.
        /// </summary>
        private void UpdateDeviceDrivers(IEnumerable<DanteDeviceDriver> deviceDrivers,
            BrowsedDeviceProperties browsedProperties)
        {
            foreach (var deviceDriver in deviceDrivers)
            {
                // Captured before the update, since applying browsed properties may change the
                // driver's name.
                var isNameDifferent = !deviceDriver.Name.Equals(browsedProperties.Name);
                if (deviceDriver.HasBeenBrowsed)
                    deviceDriver.UpdatePage(browsedProperties);
                else
                    HandleFirstBrowseOfDevice(deviceDriver, browsedProperties);

                // A differing browsed name is adopted unless the driver is in the middle of
                // applying its own current name, so a pending rename is not overwritten by stale
                // browse data.
                if (isNameDifferent && !deviceDriver.IsApplyingName(deviceDriver.Name))
                    deviceDriver.Name = browsedProperties.Name;

                // Once the browse reports the name being applied, the rename has taken effect and
                // the pending marker is cleared.
                if (deviceDriver.IsApplyingName(browsedProperties.Name))
                    deviceDriver.ClearApplyingName();
            }
        }


        /// <summary>
        ///     Applies the <paramref name="browsedProperties">specified browsed properties</paramref> to the specified device driver.
        /// </summary>
        /// <param name="deviceDriver">The device driver to update.</param>
        /// <param name="browsedProperties">
        ///     The properties that the browse captured about the device.
        /// </param>
        private void HandleFirstBrowseOfDevice(DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedProperties)
        {
            // First browse applies the properties and builds metering; the result is ignored
            // because the driver was just marked browsed by the apply.
            DeviceDriverIntegrator.QuoteSolution(deviceDriver, browsedProperties);

            traceSource.TraceEvent(TraceEventType.Information, 0,
                "HandleFirstBrowseOfDevice({0}, {1}): Applied browsed properties.", deviceDriver, browsedProperties);
        }
    }
}
