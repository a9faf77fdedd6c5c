/*
 * Builds and integrates drivers for one browsed Dante device: one driver for each generic driver
 * type that the factory offers and the caller's filter accepts. QuoteSolution stores the browsed
 * properties in a BitmapSerializer, whose AddWindow passes each type to
 * BuildDriverForBrowsedDevice. Null results are dropped and the rest are collected into a set.
 * Each build checks that the factory can create the type, obtains a hosting index, builds through
 * a DeviceBuilder on the shared DanteDevicesHost, applies the browsed properties, then hands the
 * driver to the injected QueueInfo. Failures that report false or null give null; exceptions are
 * traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Builds Dante network device drivers for discovered Dante devices.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DatabaseContext
    {
        /// <summary>
        /// The same origin is passed both to GetOrBuildDevice and to ReplaceMemory, so building and
        /// integration agree on how the driver came to exist.
        /// </summary>
        private const DeviceOrigin DriverOrigin = DeviceOrigin.Detected;

        private static readonly SeverityTraceSource _traceSource =
            new SeverityTraceSource("TempestDante.IODevice.Construction.BrowsedDeviceDriverBuilder",
                SourceLevels.Warning);

        /// <summary>
        /// Integration step: ReplaceMemory returning false makes the build count as failed and
        /// yield null.
        /// </summary>
        private readonly global::TempestDante.IODevice.QueueInfo _buildProcess;

        #region Constructors
        /// <summary>
        /// Initialize the default instance of the <see cref="DatabaseContext"/> class.
        /// </summary>
        /// <param name="buildProcess">The process to use when building device drivers.</param>
        [ImportingConstructor]
        private DatabaseContext(global::TempestDante.IODevice.QueueInfo buildProcess)
        {
            _buildProcess = buildProcess;
        }
        #endregion

        public HashSet<DanteDeviceDriver> QuoteSolution(BrowsedDeviceProperties browsedDeviceProperties,
            Func<Type, bool> shouldBuildDriverType)
        {
            // Holding the properties and this instance lets the Select below call a method that
            // takes only the driver type.
            var context = new BitmapSerializer();
            context.owner = this;
            context.browsedDeviceProperties = browsedDeviceProperties;
            PriroraAssert.Assert(context.browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(shouldBuildDriverType != null, "shouldBuildDriverType != null");

            _traceSource.TraceEvent(TraceEventType.Information, 0,
                "BuildDriverForBrowsedDevice({0}): No suitable driver instance exists; attempting to build one.",
                context.browsedDeviceProperties);

            // The LINQ chain is lazy, so every build actually runs inside the HashSet constructor.
            // An exception from one type's build escapes here, and any drivers already built for
            // earlier types are not returned.
            var report = new HashSet<DanteDeviceDriver>(GlobalDanteDeviceDriversFactory.Instance
                .GetGenericDeviceTypesFor(context.browsedDeviceProperties)
                .Where(shouldBuildDriverType)
                .Select(context.AddWindow)
                .WhereNotNull());

            // An empty set is returned rather than null. This trace also fires when types existed
            // but every build returned null.
            if (report.Count == 0)
            {
                _traceSource.TraceEvent(TraceEventType.Information, 0,
                    "BuildDriverForBrowsedDevice({0}): No device driver type(s) available for browsed device {0}.",
                    context.browsedDeviceProperties);
            }

            return report;
        }

        /// <summary>
        /// Build a Dante device driver for a specified device driver type, for the given browsed Dante device.
        /// </summary>
        /// <param name="browsedDeviceProperties">The properties of a browsed Dante device.</param>
        /// <param name="deviceDriverType">The device driver type to use when building the device driver.</param>
        /// <returns>
        /// A new Dante device driver instance of the type specified by <paramref name="deviceDriverType" />,
        /// representing the browsed Dante device indicated by <paramref name="browsedDeviceProperties" />.
        /// </returns>
        private DanteDeviceDriver BuildDriverForBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");

            // Checking capability first means no hosting index is taken for a type the factory
            // cannot build.
            if (
                !GlobalDanteDeviceDriversFactory.Instance.CanCreateDeviceDriversFor(browsedDeviceProperties, deviceDriverType)
                )
            {
                _traceSource.TraceEvent(TraceEventType.Warning, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): not safe to build a driver of the provided type.",
                    browsedDeviceProperties, deviceDriverType);
                return null;
            }

            ushort indexUsed;
            // When no index is available the method returns null without tracing.
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out indexUsed))
            {
                return null;
            }
            #region Build Driver

            DanteDeviceDriver danteDeviceDriver;
            // Both try blocks only trace the exception message and rethrow, so callers still see
            // the original exception.
            try
            {
                // Build the driver using DeviceBuilder by specifying 'GeneratedFromBrowsedDevice' as the origin.
                using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
                {
                    // The as cast turns a built device that is not a DanteDeviceDriver into null,
                    // which is handled as a failed build. The builder is disposed before that
                    // check.
                    danteDeviceDriver = deviceBuilder.GetOrBuildDevice(indexUsed, GlobalDanteDeviceDriversFactory.Instance,
                        deviceDriverType, DriverOrigin) as DanteDeviceDriver;
                }

                // If this failed to build the driver, emit a warning and return null.
                if (danteDeviceDriver == null)
                {
                    _traceSource.TraceEvent(TraceEventType.Warning, 0,
                        "BuildDriverForBrowsedDevice({0}, {1}): No driver instance could be built.",
                        browsedDeviceProperties, deviceDriverType);
                    return null;
                }
            }
            catch (Exception exception)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): Failed to build Dante device driver: {2}.",
                    browsedDeviceProperties, deviceDriverType, exception.Message);
                throw;
            }
            #endregion Build Driver

            #region Process Driver
            try
            {
                // Browsed properties are applied before integration, so the driver carries them
                // when it joins the system.
                danteDeviceDriver.ApplyPreIntegrationBrowsedProperties(browsedDeviceProperties);

                // Only call this after everything that can throw exceptions.
                if (!_buildProcess.ReplaceMemory(danteDeviceDriver, DriverOrigin))
                {
                    _traceSource.TraceEvent(TraceEventType.Error, 0,
                        "BuildDriverForBrowsedDevice({0}, {1}): Failed during integration ({2}).",
                        browsedDeviceProperties, deviceDriverType, danteDeviceDriver);
                    return null;
                }
            }
            catch (Exception exception)
            {
                _traceSource.TraceEvent(TraceEventType.Error, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): Building of a device driver failed: {2}.",
                    browsedDeviceProperties, deviceDriverType, exception.Message);
                throw;
            }
            #endregion Process Driver

            // The returned driver has been built, given the browsed properties and accepted by
            // ReplaceMemory.
            return danteDeviceDriver;
        }

        /// <summary>
        /// Holds the browsed properties and owner for one QuoteSolution call; AddWindow forwards
        /// each type to the owner's build method.
        /// </summary>
        private sealed class BitmapSerializer
        {
            public DatabaseContext owner;
            public BrowsedDeviceProperties browsedDeviceProperties;

            internal DanteDeviceDriver AddWindow(Type deviceDriverType)
            {
                return this.owner.BuildDriverForBrowsedDevice(this.browsedDeviceProperties, deviceDriverType);
            }
        }
    }
}
