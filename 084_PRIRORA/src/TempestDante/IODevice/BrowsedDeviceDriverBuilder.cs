/*
 * Builds and integrates Dante device drivers for a device discovered by browsing. The public
 * method asks the global driver factory for the generic device types that fit the browsed
 * properties and keeps those the caller's predicate accepts. It then builds one driver per type
 * through a small context object that carries this builder and the properties into the Select
 * call. Each build checks that the factory allows the type, reserves a hosting index, creates the
 * driver through DeviceBuilder, applies the browsed properties and integrates it. It then restores
 * any stored configuration snapshot and the network status. Refusals yield null and are dropped;
 * exceptions are traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Class responsible for building Dante device driver instances from browsed device properties.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class BrowsedDeviceDriverBuilder
    {
        #region Trace.Source

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("TempestDante.IODevice.Construction.BrowsedDeviceDriverBuilder", SourceLevels.Warning);

        #endregion

        #region Instance variables

        private const DeviceOrigin Origin = DeviceOrigin.Detected;
        /// <summary>
        /// Performs the integration step for each built driver; supplied by MEF through the
        /// importing constructor.
        /// </summary>
        private readonly DeviceDriverIntegrator integrator;

        #endregion // Instance variables

        #region Constructor & Destructor

        /// <summary>
        /// Private, so instances come only from the MEF container, which under the Shared policy
        /// hands out one instance per container.
        /// </summary>
        [ImportingConstructor]
        private BrowsedDeviceDriverBuilder(DeviceDriverIntegrator integrator)
        {
            this.integrator = integrator;
        }

        #endregion // Constructor & Destructor

        #region Instance methods
        
        /// <summary>
        /// Returns the drivers built for every accepted type as a set, which is empty but never
        /// null when nothing was built; both arguments are expected to be non-null.
        /// </summary>
        public HashSet<DanteDeviceDriver> BuildDriverForBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties,
            Func<Type, bool> shouldBuildDriverType)
        {
            // The context binds this builder and the properties to BuildDriver, so the method
            // group can be passed to Select as a Func<Type, DanteDeviceDriver>.
            var context = new BrowsedDriverBuildContext();
            context.owner = this;
            context.browsedDeviceProperties = browsedDeviceProperties;

            PriroraAssert.Assert(context.browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(shouldBuildDriverType != null, "shouldBuildDriverType != null");

            traceSource.TraceEvent(TraceEventType.Information, 0,
                                       "BuildDriverForBrowsedDevice({0}): No suitable driver instance exists; attempting to build one.",
                                       new object[] {context.browsedDeviceProperties});
            // The query is lazy, so every build runs while the HashSet constructor enumerates it;
            // an exception from one build escapes from here and no set is returned. Example: with
            // three generic types, where the predicate rejects one and one build returns null, the
            // result is a set with one driver. Drivers that compare equal are stored once.
            var deviceDrivers
                = new HashSet<DanteDeviceDriver>(GlobalDanteDeviceDriversFactory.Instance.GetGenericDeviceTypesFor(context.browsedDeviceProperties).Where(shouldBuildDriverType)
                                                                                .Select(context.BuildDriver)
                                                                                .WhereNotNull());
            // Reached both when no type was offered and when every build returned null.
            if(deviceDrivers.Count == 0)
                traceSource.TraceEvent(TraceEventType.Information, 0,
                                           "BuildDriverForBrowsedDevice({0}): No device driver type(s) available for browsed device {0}.",
                                           new object[] { context.browsedDeviceProperties });
            return deviceDrivers;
        }

        /// <summary>
        /// Builds one driver of the given type and returns it integrated, or null when the factory
        /// refuses the type, no hosting index is available, no driver comes back, or integration
        /// fails.
        /// </summary>
        private DanteDeviceDriver BuildDriverForBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");

            // Checked first, so a refused type does not reserve a hosting index.
            if (!GlobalDanteDeviceDriversFactory.Instance.CanCreateDeviceDriversFor(browsedDeviceProperties, deviceDriverType))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0,
                                           "BuildDriverForBrowsedDevice({0}, {1}): not safe to build a driver of the provided type.",
                                           new object[] {browsedDeviceProperties, deviceDriverType});
                return null;
            }

            ushort hostIndex;
            // A false result gives null without any trace.
            if (DanteDevicesHost.Instance.GenerateHostingIndex(out hostIndex) == false)
                return null;

            DanteDeviceDriver deviceDriver;
            try
            {
                // The DeviceBuilder is disposed right after the single build; the as-cast yields
                // null when the built device is not a DanteDeviceDriver.
                using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
                 deviceDriver = deviceBuilder.GetOrBuildDevice(hostIndex, GlobalDanteDeviceDriversFactory.Instance, deviceDriverType, DeviceOrigin.Detected) as DanteDeviceDriver;

                if (deviceDriver == null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0,
                                               "BuildDriverForBrowsedDevice({0}, {1}): No driver instance could be built.",
                                               new object[] {browsedDeviceProperties, deviceDriverType});
                    return null;
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                           "BuildDriverForBrowsedDevice({0}, {1}): Failed to build Dante device driver: {2}.",
                                           new object[] {browsedDeviceProperties, deviceDriverType, e.Message});
                // Rethrown with the original stack after tracing, so the caller's enumeration is
                // aborted.
                throw;
            }

            try
            {
                // Applied before integration so the driver already carries the browsed values when
                // the integrator receives it.
                deviceDriver.ApplyPreIntegrationBrowsedProperties(browsedDeviceProperties);

                if (integrator.IntegrateDeviceDriver(deviceDriver, DeviceOrigin.Detected) == false)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0,
                                               "BuildDriverForBrowsedDevice({0}, {1}): Failed during integration ({2}).",
                                               new object[] {browsedDeviceProperties, deviceDriverType, deviceDriver});
                    return null;
                }

                DanteDeviceConfigurationMemento danteDeviceConfigurationMemento;
                // A stored configuration memento, looked up by the driver's DeviceId, is loaded
                // only after integration succeeded; without one the driver keeps its built state.
                if(DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(deviceDriver.DeviceId, out danteDeviceConfigurationMemento))
                    deviceDriver.LoadConfigData(danteDeviceConfigurationMemento);

                // The node network status is set only when the browsed DeviceId resolves to a
                // device; otherwise it stays as built.
                var device = browsedDeviceProperties.DeviceId.GetDevice();
                if (device != null)
                    deviceDriver.NodeNetworkStatus = PRIRORA.DanteDotNet.DanteAPI.Browser.GetNetworkNodeNetworkStatus(device);

            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                                           "BuildDriverForBrowsedDevice({0}, {1}): Building of a device driver failed: {2}.",
                                           new object[] {browsedDeviceProperties, deviceDriverType, e.Message});
                throw;
            }

            return deviceDriver;
        }

        #endregion // Instance methods

        #region Nested types

        /// <summary>
        /// Carries the builder and browsed properties for one call of the public method; a fresh
        /// instance is created per call.
        /// </summary>
        private sealed class BrowsedDriverBuildContext
        {
            #region Instance variables

            public BrowsedDeviceDriverBuilder owner;
            public BrowsedDeviceProperties browsedDeviceProperties;

            #endregion // Instance variables

            public DanteDeviceDriver BuildDriver(Type deviceDriverType)
            {
                return owner.BuildDriverForBrowsedDevice(browsedDeviceProperties, deviceDriverType);
            }
        }

        #endregion // Nested types
    }
}
