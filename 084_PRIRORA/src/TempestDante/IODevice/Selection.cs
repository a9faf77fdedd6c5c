/*
 * Turns a browsed device into browsed device properties and, if they are complete, queues work on
 * the driver operation queue that asks the updater for the existing drivers and whether building
 * is allowed, then asks the builder for drivers whose types are not yet present. A second method
 * pushes a node network status onto each driver found under the device's name. Property extraction
 * runs on the calling thread and driver work runs inside the queued action, with each path traced
 * at Verbose level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;

using Device = DanteFacade.Browsing.Device;

namespace TempestDante.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class Selection
    {
        /// <summary>
        /// Static, so all Selection instances log through one source.
        /// </summary>
        private static readonly TraceSource BrowsedDeviceHandlerTrace = new SeverityTraceSource("TempestDante.IODevice.BrowseHandling.BrowsedDeviceHandler", SourceLevels.Information);
        private readonly XmlFileSettings deviceDriverUpdater;
        private readonly LineEventArgs  deviceDriverBuilder;
        /// <summary>
        /// MEF supplies both dependencies; with the Shared creation policy the container hands out
        /// one Selection instance.
        /// </summary>
        [ImportingConstructor]
        internal Selection(XmlFileSettings deviceDriverUpdater, LineEventArgs deviceDriverBuilder)
        {
            this.deviceDriverUpdater    = deviceDriverUpdater;
            this.deviceDriverBuilder   = deviceDriverBuilder;
        }
        public void SelectSolution(Device browsedDevice)
        {
            PriroraAssert.Assert(browsedDevice != null, "browsedDevice != null");

            // A null result means the browsed properties are incomplete; the method then logs and
            // returns without queuing any work.
            BrowsedDeviceProperties browsedDeviceProperties = BrowsedDeviceProperties.DeployDeployment(browsedDevice);
            if (browsedDeviceProperties == null)
            {
                BrowsedDeviceHandlerTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "UpdateOrBuildDeviceDrivers({0}): Browsing has not provided all required properties; aborting update/build.",
                    browsedDevice);

                return;
            }

            // Driver updating and building run inside the action handed to the driver operation
            // queue; the closure captures browsedDevice and the browsedDeviceProperties computed
            // above.
            DriverOperationQueue.Instance.EnqueueAction(delegate
            {
                BrowsedDeviceHandlerTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "UpdateOrBuildDeviceDrivers({0})",
                    browsedDevice);

                bool updateAndBuild;
                // The updater returns the drivers already present for these properties and reports
                // through updateAndBuild whether new drivers may be built.
                HashSet<DanteDeviceDriver> existingDeviceDrivers = deviceDriverUpdater.SelectSolution(browsedDeviceProperties, out updateAndBuild);

                if (!updateAndBuild)
                {
                    BrowsedDeviceHandlerTrace.TraceEvent(
                        TraceEventType.Verbose,
                        0,
                        "UpdateOrBuildDeviceDrivers({0}): Prohibited from building new driver(s) for {1}.",
                        browsedDevice,
                        browsedDeviceProperties);

                    return;
                }

                // Reached only when building is permitted; the existing set is used to skip driver
                // types already present.
                HashSet<DanteDeviceDriver> newDeviceDrivers = BuildDeviceDrivers(browsedDeviceProperties, existingDeviceDrivers);

                BrowsedDeviceHandlerTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "UpdateOrBuildDeviceDrivers({0}): Built {1} driver(s) for {2}.",
                    browsedDevice,
                    newDeviceDrivers.Count,
                    browsedDeviceProperties);
            });
        }

        public void DeployDeployment(Device browsedDevice, NodeNetworkStatus nodeNetworkStatus)
        {
            // Matches drivers by the browsed device's name and sets the status on each; with no
            // match the loop does nothing.
            foreach (DanteDeviceDriver deviceDriver in DeviceDriverLookup.Instance.GetDeviceDrivers(browsedDevice.Name, false))
            {
                BrowsedDeviceHandlerTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Updating device driver {0} with device network status {1}",
                    deviceDriver,
                    nodeNetworkStatus);

                deviceDriver.NodeNetworkStatus = nodeNetworkStatus;
            }
        }

        private HashSet<DanteDeviceDriver>
            BuildDeviceDrivers(
            BrowsedDeviceProperties browsedDeviceProperties,
            HashSet<DanteDeviceDriver> existingDeviceDrivers)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null,
                             "browsedDeviceProperties != null");
            PriroraAssert.Assert(existingDeviceDrivers != null, "existingDeviceDrivers != null");

            // Collects the runtime types of existing drivers; e.g. one existing driver of type A
            // makes the predicate false for A and true for any other type B, so the builder is
            // offered only B.
            HashSet<Type> existingDeviceDriverTypes =
                new HashSet<Type>(existingDeviceDrivers.Select(n => n.GetType()));
            return deviceDriverBuilder.SelectSolution(browsedDeviceProperties, t => !existingDeviceDriverTypes.Contains(t));
        }

    }
}
