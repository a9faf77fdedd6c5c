/*
 * Turns a browsed Dante device into driver work. It first converts the device to
 * BrowsedDeviceProperties and stops if the conversion yields null. Otherwise it hands an
 * UpdateRequest's Run method to PluginProvider.QuoteSolution.PrintEditor. Run first asks
 * ComponentFactory to update the matching drivers. Only if that call allows it, Run then has
 * DatabaseContext build drivers of types not already among the matched ones. DriverTypeFilter
 * carries the set of existing types into that type predicate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    /// <summary>
    ///     Handles Dante devices that have been discovered by
    ///     the Dante network or whose information (such as name) was found to have
    ///     changed.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class VectorToken
    {
        [ImportingConstructor]
        internal VectorToken(ComponentFactory devicesUpdater, DatabaseContext deviceDriverBuilder)
        {
            this.devicesUpdater = devicesUpdater;
            this.deviceDriverBuilder = deviceDriverBuilder;
        }


        /// <summary>
        ///     When a device with information identical to <paramref name="browsedDevice" />
        ///     has device drivers associated with it, the drivers are updated with the
        ///     browse properties of <paramref name="browsedDevice" />.  Driver(s) of types not
        ///     yet present are then built for the device using the same information.
        /// </summary>
        public void QuoteSolution(Device browsedDevice)
        {
            var updateRequest = new UpdateRequest();
            updateRequest.handler = this;
            updateRequest.browsedDevice = browsedDevice;

            PriroraAssert.Assert(updateRequest.browsedDevice != null, "browsedDevice != null");

            traceSource.TraceEvent(TraceEventType.Information, 0,
                "UpdateOrBuildDeviceDrivers({0})",
                updateRequest.browsedDevice);

            // A null result means browsing has not yet supplied every required property, so
            // nothing is updated or built.
            updateRequest.browsedProperties = BrowsedDeviceProperties.PrintEditor(updateRequest.browsedDevice);

            if (updateRequest.browsedProperties == null)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateOrBuildDeviceDrivers({0}): Browsing has not provided all required properties; aborting update/build.",
                    updateRequest.browsedDevice);
                return;
            }


            // Run reads only fields stored in the request object, so it does not depend on this
            // method's locals.
            PluginProvider.QuoteSolution.PrintEditor(updateRequest.Run);
        }


        /// <summary>
        ///     Uses the <paramref name="browsedProperties">specified browsed properties</paramref> to build driver(s)
        ///     of types that none of the <paramref name="existingDeviceDrivers">existing driver(s)</paramref> have.
        /// </summary>
        private HashSet<DanteDeviceDriver> BuildDeviceDrivers(BrowsedDeviceProperties browsedProperties,
            HashSet<DanteDeviceDriver> existingDeviceDrivers)
        {
            var typeFilter = new DriverTypeFilter();

            PriroraAssert.Assert(browsedProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(existingDeviceDrivers != null, "existingDeviceDrivers != null");

            // For example, matched drivers of types A and A give the set {A}, so the builder is
            // offered only types other than A. An empty existing set lets every type through.
            typeFilter.existingTypes = new HashSet<Type>(existingDeviceDrivers.Select(driver => driver.GetType()));

            var isValidType = new Func<Type, bool>(typeFilter.IsNewType);
            return deviceDriverBuilder.QuoteSolution(browsedProperties, isValidType);
        }




        private sealed class UpdateRequest
        {
            public VectorToken handler;
            public BrowsedDeviceProperties browsedProperties;
            public Device browsedDevice;

            internal void Run()
            {
                var canBuildDrivers = true;
                // Updating existing drivers always happens before the build decision. The returned
                // set feeds the type filter below.
                var matchedDrivers = handler.devicesUpdater.QuoteSolution(browsedProperties, out canBuildDrivers);

                // A false value means an incompatible driver that was already browsed could not be
                // removed, so no new drivers are built.
                if (!canBuildDrivers)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0,
                        "UpdateOrBuildDeviceDrivers({0}): Prohibited from building new driver(s) for {1}.",
                        browsedDevice, browsedProperties);
                    return;
                }

                // matchedDrivers becomes the existing set. BuildDeviceDrivers asserts that it is
                // non-null.
                var createdDrivers = handler.BuildDeviceDrivers(browsedProperties, matchedDrivers);
                traceSource.TraceEvent(TraceEventType.Information, 0,
                    "UpdateOrBuildDeviceDrivers({0}): Built {1} driver(s) for {2}.",
                    browsedDevice, createdDrivers.Count, browsedProperties);
            }
        }




        private sealed class DriverTypeFilter
        {
            public HashSet<Type> existingTypes;

            internal bool IsNewType(Type type)
            {
                // The type is accepted only if it is absent from existingTypes, which must be
                // assigned before the predicate is called.
                return !existingTypes.Contains(type);
            }
        }

        /// <summary>
        /// The source level is Warning, so the Information traces in this class are filtered out
        /// unless that level is lowered.
        /// </summary>
        private static readonly TraceSource traceSource = new SeverityTraceSource(
            "TempestDante.IODevice.BrowseHandling.BrowsedDeviceHandler", SourceLevels.Warning);
        private readonly ComponentFactory devicesUpdater;
        private readonly DatabaseContext deviceDriverBuilder;
    }
}
