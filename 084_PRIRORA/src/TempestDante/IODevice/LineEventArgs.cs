/*
 * Shared MEF part that builds Dante device drivers for a device found while browsing.
 * SelectSolution asks the global factory which driver types fit the browsed properties, keeps
 * those passing the caller's filter, and builds one driver per type with Discovery origin. Each
 * build checks that the type may be built and reserves a hosting index. It then creates the
 * driver, opens it with the browsed properties and integrates it through the injected AssemblySet.
 * Last, it loads any stored snapshot and sets the network status. A build that cannot proceed
 * gives null and is dropped, while exceptions are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LineEventArgs
    {
        private const DeviceOrigin DeviceOrigin = global::PRIRORA.IODevice.DeviceOrigin.Discovery;

        /// <summary>
        /// The source is created at Warning level, so the Information traces in SelectSolution are
        /// not emitted unless that level is lowered.
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("TempestDante.IODevice.Construction.BrowsedDeviceDriverBuilder", SourceLevels.Warning);
        private readonly AssemblySet assemblyWeaver;

        [ImportingConstructor]
        private LineEventArgs(AssemblySet assemblyWeaver)
        {
            this.assemblyWeaver = assemblyWeaver;
        }

        public HashSet<DanteDeviceDriver> SelectSolution(BrowsedDeviceProperties properties,
                                                         Func<Type, bool> deviceTypeFilter)
        {
            PriroraAssert.Assert(properties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceTypeFilter != null, "shouldBuildDriverType != null");

            Log.TraceEvent(TraceEventType.Information, 0,
                           "BuildDriverForBrowsedDevice({0}): No suitable driver instance exists; attempting to build one.", properties);
            // The HashSet constructor enumerates the query at once, so every build happens here.
            // WhereNotNull drops null results, and a rethrown build exception ends the whole call
            // without returning a set.
            var driverReference = new HashSet<DanteDeviceDriver>(GlobalDanteDeviceDriversFactory.Instance.BatchBuildServer(properties).Where(deviceTypeFilter).Select(deviceDriverType => BuildDeviceDriver(properties, deviceDriverType)).WhereNotNull());
            if (driverReference.Count == 0)
            {
                Log.TraceEvent(TraceEventType.Information, 0, "BuildDriverForBrowsedDevice({0}): No device driver type(s) available for browsed device {0}.",
                               properties);
            }
            return driverReference;
        }

        private DanteDeviceDriver BuildDeviceDriver(BrowsedDeviceProperties properties, Type driverType)
        {
            PriroraAssert.Assert(properties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(driverType != null, "deviceDriverType != null");

            // DeployDeployment gates each driver type; on false, the type is logged as a warning
            // and no hosting index is taken.
            if (!GlobalDanteDeviceDriversFactory.Instance.DeployDeployment(properties, driverType))
            {
                Log.TraceEvent(TraceEventType.Warning, 0, "BuildDriverForBrowsedDevice({0}, {1}): not safe to build a driver of the provided type.", properties, driverType);
                return null;
            }

            ushort deviceHostId;
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out deviceHostId))
            {
                return null;
            }

            DanteDeviceDriver driver;
            try
            {
                // The builder is disposed before the null check, and the as-cast yields null for a
                // built device that is not a DanteDeviceDriver.
                using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
                {
                    driver = deviceBuilder.GetOrBuildDevice(deviceHostId, GlobalDanteDeviceDriversFactory.Instance, driverType, global::PRIRORA.IODevice.DeviceOrigin.Discovery) as DanteDeviceDriver;
                }
            
                if (driver == null)
                {
                    Log.TraceEvent(TraceEventType.Warning, 0, "BuildDriverForBrowsedDevice({0}, {1}): No driver instance could be built.", properties, driverType);
                    return null;
                }
            }
            catch (Exception exception)
            {
                // Only the message is logged, and the bare throw keeps the original stack trace
                // for the caller.
                Log.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Failed to build Dante device driver: {2}.", properties, driverType, exception.Message);
                throw;
            }

            try
            {
                // OpenPane receives the browsed properties before integration runs. Both sit in
                // the second try, so their exceptions are logged with a different message than
                // creation failures.
                driver.OpenPane(properties);

                if (!assemblyWeaver.GenerateAspect(driver, global::PRIRORA.IODevice.DeviceOrigin.Discovery))
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Failed during integration ({2}).", properties, driverType, driver);
                    return null;
                }

                DanteDeviceConfigurationMemento configData;
                // The snapshot is keyed by the driver's DeviceId, and nothing is loaded when none
                // is stored.
                if (DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(driver.DeviceId, out configData))
                {
                    driver.LoadConfigData(configData);
                }

                // Unlike the offline path, the node is found from the browsed DeviceId rather than
                // from the driver's name; when there is no node, the status is left unchanged.
                var networkNode = properties.DeviceId.GetDevice();
                if (networkNode != null)
                {
                    driver.NodeNetworkStatus = networkNode.GetNetworkNodeNetworkStatus();
                }
            }
            catch (Exception exception)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Building of a device driver failed: {2}.", properties, driverType, exception.Message);
                throw;
            }

            return driver;
        }
    }
}
