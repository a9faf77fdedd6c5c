/*
 * Recreates a Dante device driver from saved device settings instead of from network discovery.
 * The settings' classification name selects a driver type and a hosting index is reserved. The
 * driver is then built with Forced origin, integrated, and given any stored configuration snapshot
 * and the settings. Finally it receives the network status of the node matching its name. Each
 * failed step returns null, so callers must check the result.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    [Export(typeof(IBuildsDeviceDriversFromSettings))]
    public sealed class OfflineDeviceDriversBuilder : IBuildsDeviceDriversFromSettings
    {
        private const DeviceOrigin DeviceOrigin = global::PRIRORA.IODevice.DeviceOrigin.Forced;

        private static readonly TraceSource Log = new SeverityTraceSource("TempestDante.IODevice.Construction.OfflineDeviceDriversBuilder");
        private readonly global::TempestDante.IODevice.DeviceDriverIntegrator integrator;

        [ImportingConstructor]
        private OfflineDeviceDriversBuilder(global::TempestDante.IODevice.DeviceDriverIntegrator integrator)
        {
            this.integrator = integrator;
        }

        public DanteDeviceDriver BuildDeviceDriverFromSettings(DeviceSettings deviceSettings)
        {
            PriroraAssert.Assert(deviceSettings != null, "deviceSettings is null");

            var driverType = FindDriverType(deviceSettings);
            if (driverType == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                               "BuildDeviceDriverFromSettings({0}): No device driver type available for settings {0}.",
                               deviceSettings);
                return null;
            }

            return BuildDeviceDriver(deviceSettings, driverType);
        }

        private DanteDeviceDriver BuildDeviceDriver(DeviceSettings deviceSettings, Type driverType)
        {
            ushort deviceHostId;
            // Failing to get a hosting index returns null without a log entry.
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out deviceHostId))
            {
                return null;
            }

            DanteDeviceDriver driver;
            using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
            {
                // The builder is disposed right after this call, and the as-cast turns a built
                // device of any other type into null.
                driver = deviceBuilder.GetOrBuildDevice(deviceHostId, GlobalDanteDeviceDriversFactory.Instance,
                                                        driverType, global::PRIRORA.IODevice.DeviceOrigin.Forced) as DanteDeviceDriver;
            }

            if (driver == null)
            {
                return null;
            }

            // Pre-integration settings go in before IntegrateDeviceDriver, while the snapshot and
            // the full settings are applied only after integration succeeds.
            driver.ApplyPreIntegrationSettings(deviceSettings);

            if (!integrator.IntegrateDeviceDriver(driver, global::PRIRORA.IODevice.DeviceOrigin.Forced))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "BuildDeviceDriverFromSettings({0}): Failed during integration.", driver);
                return null;
            }

            DanteDeviceConfigurationMemento configData;
            // A snapshot stored under the driver's DeviceId, if any, is loaded before
            // ApplySettings, so the values in deviceSettings are applied after it.
            if (DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(driver.DeviceId, out configData))
            {
                driver.LoadConfigData(configData);
            }

            driver.ApplySettings(0, deviceSettings);

            // The network node is looked up by the driver's name; when none is found, the status
            // is left unchanged.
            var networkNode = driver.Name.GetDevice();
            if (networkNode != null)
            {
                driver.NodeNetworkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(networkNode);
            }

            return driver;
        }

        private Type FindDriverType(DeviceSettings deviceSettings)
        {
            // Matches by classification Name rather than by key equality, taking the first match
            // in enumeration order. With no match, FirstOrDefault yields a default KeyValuePair
            // whose Value is null, which the caller treats as no driver type.
            return GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.
                FirstOrDefault(
                    item => item.Key.Name == deviceSettings.Classification.Name).
                Value;
        }
    }
}
