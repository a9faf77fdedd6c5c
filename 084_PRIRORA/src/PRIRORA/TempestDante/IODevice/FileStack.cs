using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Builds Dante network device drivers from startup settings.
    /// </summary>
    [Export(typeof(IBuildsDeviceDriversFromSettings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class FileStack : IBuildsDeviceDriversFromSettings
    {
        private const DeviceOrigin DriverOrigin = DeviceOrigin.Forced;

        private static readonly TraceSource _traceSource =
            new SeverityTraceSource("TempestDante.IODevice.Construction.OfflineDeviceDriversBuilder");

        private readonly global::TempestDante.IODevice.QueueInfo _buildProcess;

        #region Constructors
        /// <summary>
        /// Initialize the default instance of the <see cref="FileStack"/> class.
        /// </summary>
        /// <param name="buildProcess">The process to use when building device drivers and integrating them in the system.</param>
        [ImportingConstructor]
        private FileStack(global::TempestDante.IODevice.QueueInfo buildProcess)
        {
            _buildProcess = buildProcess;
        }
        #endregion

        /// <summary>
        /// Build and return a device driver based on the specified device settings.
        /// </summary>
        /// <param name="deviceSettings">Settings from Dante Report.xml appropriate for the device to be built.</param>
        /// <returns>A device driver based on the specified device settings.</returns>
        public DanteDeviceDriver BuildDeviceDriverFromSettings(DeviceSettings deviceSettings)
        {
            // A settings classification with no matching registered name gives a null type and the
            // build fails with an error trace.
            var deviceDriverType = GetDeviceDriverType(deviceSettings);
            if (deviceDriverType == null)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                    "BuildDeviceDriverFromSettings({0}): No device driver type available for settings {0}.",
                    deviceSettings);
                return null;
            }

            return BuildDeviceDriver(deviceSettings, deviceDriverType);
        }

        private DanteDeviceDriver BuildDeviceDriver(DeviceSettings deviceSettings, Type deviceDriverType)
        {
            ushort indexUsed;
            // Without a free hosting index nothing is built and nothing is traced.
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out indexUsed))
            {
                return null;
            }

            DanteDeviceDriver danteDeviceDriver;
            using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
            {
                // Build the driver using DeviceBuilder by telling it that it should use BuiltFromBundle as the origin.
                danteDeviceDriver =
                    deviceBuilder.GetOrBuildDevice(indexUsed, GlobalDanteDeviceDriversFactory.Instance,
                        deviceDriverType, DriverOrigin) as DanteDeviceDriver;
            }

            // If this failed to build the driver, return null.
            if (danteDeviceDriver == null)
            {
                return null;
            }

            // Pre-integration settings must come before AddWindow so integration sees the
            // configured driver.
            danteDeviceDriver.ApplyPreIntegrationSettings(deviceSettings);

            // Only call this after everything.
            if (!_buildProcess.ReplaceMemory(danteDeviceDriver, DriverOrigin))
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                    "BuildDeviceDriverFromSettings({0}): Failed during integration.",
                    danteDeviceDriver);
                return null;
            }

            // Full settings are applied only once integration succeeds.
            danteDeviceDriver.ApplySettings(0, deviceSettings);

            return danteDeviceDriver;
        }

        /// <summary>
        /// Return the type of device driver to use for the specified device settings.
        /// </summary>
        /// <param name="deviceSettings">Settings from Dante Report.xml appropriate for the device to be built.</param>
        /// <returns>
        /// The device driver type to use. If no appropriate type is found, returns <see langword="null" />.
        /// </returns>
        private Type GetDeviceDriverType(DeviceSettings deviceSettings)
        {
            // Matches on classification name, not instance, so settings loaded from a file compare
            // to registered classifications; the first match wins and no match gives null Value.
            return GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.FirstOrDefault(
                deviceClassificationToType => deviceClassificationToType.Key.Name == deviceSettings.Classification.Name).Value;
        }
    }
}
