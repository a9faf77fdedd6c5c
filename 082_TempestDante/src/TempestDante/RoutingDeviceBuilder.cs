/*
 * Keeps the routing device registry in step with the browsing indices allocated by the published
 * XML file. Each change of those indices triggers a validation pass. Under one lock, that pass
 * starts asynchronous builds for newly allocated indices and deregisters and disposes devices for
 * indices no longer allocated. A build resolves the index to a device name, refuses indices
 * already registered and names already being built, and hands off to a factory task whose
 * continuation registers the result.
 */
namespace TempestDante
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.Browsing;
    using PRIRORA.DanteDotNet.Routing;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Composition;

    [Export(typeof (IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RoutingDeviceBuilder : ServerBootstrapComponent
    {
        private const string DebugNamePrefix = "TempestDante.RoutingDeviceBuilder";
        private readonly DeviceFactory deviceFactory;
        /// <summary>
        /// Serialises whole validation passes, so two index changes cannot diff against the
        /// registry at once.
        /// </summary>
        private readonly object validationLock = new object();
        /// <summary>
        /// Holds the names with a build in flight, guarded by locking the set itself. An entry is
        /// added before a build starts and removed when its continuation runs, whether the build
        /// succeeds or fails.
        /// </summary>
        private readonly HashSet<string> devicesBeingBuilt = new HashSet<string>();

        private RoutingDeviceBuilder()
        {
            deviceFactory = ActivatorManager.QuoteSolution.DeviceFactory;
            DanteFacade.Routing.Device.SetTrace(trace);

            PackageToken.QuoteSolution.PublishXmlFile.AllocatedIndicesChanged += OnAllocatedIndicesChanged;
            PackageToken.QuoteSolution.ExtractActivator.BrowsedDeviceNameChanged += OnBrowsedDeviceNameChanged;
        }

        private static readonly TraceSource trace =
            PRIRORA.TempestDante.Routing.DiagnosticResources.Trace;

        private void ValidateRoutingDevices()
        {
            trace.TraceEvent(
                TraceEventType.Start,
                0,
                "ValidateRoutingDevices");

            try
            {
                lock (validationLock)
                {
                    var allocatedIndices = PackageToken.QuoteSolution.PublishXmlFile.AllocatedIndices;
                    // This snapshot is taken before any builds start. New builds finish
                    // asynchronously, so they are not yet in the registry, and the stale pass
                    // below only removes previously registered devices.
                    var registeredIndices = new
                        HashSet<int>(RoutingDeviceRegistry.Instance.DevicesById.Keys);

                    // For example, allocated {1, 2, 3} against registered {2, 4} builds 1 and 3
                    // and disposes 4.
                    foreach (var newIndex in allocatedIndices.Where(i => !registeredIndices.Contains(i)))
                    {
                        BuildRoutingDevice(newIndex);
                    }

                    // An ArgumentException from DisposeRoutingDevice ends the pass here, leaving
                    // any later stale indices registered for the next validation.
                    foreach (var staleIndex in registeredIndices.Where(i => !allocatedIndices.Contains(i)))
                    {
                        DisposeRoutingDevice(staleIndex);
                    }
                }
            }
            finally
            {
                trace.TraceEvent(
                    TraceEventType.Stop,
                    0,
                    "ValidateRoutingDevices");
            }
        }

        private void BuildRoutingDevice(int index)
        {
            trace.TraceEvent(
                TraceEventType.Start,
                0,
                "BuildRoutingDevice({0})",
                index);

            try
            {
                // A missing ID or an unresolvable name ends the build with a warning. Nothing is
                // recorded, so a later validation tries again.
                var deviceId =
                    PackageToken.QuoteSolution.PublishXmlFile.GetDeviceIdByIndex(index);

                if (deviceId == null)
                {
                    trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "BuildRoutingDevice({0}): failed to recover browsed device ID for provided browsing device index.",
                        index);

                    return;
                }

                var deviceName = deviceId.ResolveIdToName();

                if (deviceName == null)
                {
                    trace.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "BuildRoutingDevice({0}): failed to recover device name for provided browsing device index (browsed ID: {1}).",
                        index,
                        deviceId);

                    return;
                }

                lock (devicesBeingBuilt)
                {
                    // This is checked under the same lock the continuation registers under, so a
                    // build that has just finished is seen here.
                    var existingDevice = RoutingDeviceRegistry.Instance.GetDeviceById(index);

                    if (existingDevice != null)
                    {
                        trace.TraceEvent(
                            TraceEventType.Warning,
                            0,
                            "BuildRoutingDevice({0}) for {1}: browsing index is already registered against \"{2}\".",
                            index,
                            deviceName,
                            existingDevice.DebugName);

                        return;
                    }

                    // A second request for a name already in flight is dropped silently. This
                    // happens when validation runs again before the first build has registered.
                    if (!devicesBeingBuilt.Add(deviceName))
                    {
                        return;
                    }

                    // The continuation runs whether the task succeeds, returns null or faults, so
                    // the name is released on each outcome.
                    deviceFactory.BuildRemoteDeviceAsync(deviceName, new TaskCallbacks
                    {
                        BeginTaskCallback = () => ThreadManager.AddAndSetDebugName(DebugNamePrefix + " build \"" + deviceName + "\""),
                        EndTaskCallback = () => ThreadManager.ClearDebugName()
                    })
                        .ContinueWith(task => RegisterBuiltDevice(task, index, deviceName));
                }
            }
            finally
            {
                trace.TraceEvent(
                    TraceEventType.Stop,
                    0,
                    "BuildRoutingDevice({0})",
                    index);
            }
        }

        /// <summary>
        /// Runs as the build task's continuation. Reading Result rethrows a fault as an exception,
        /// which the catch handles. A null device or a rejected registration is traced and left
        /// unregistered, so the index stays absent from the registry and the next validation builds
        /// it again.
        /// </summary>
        private void RegisterBuiltDevice(Task<RoutingDevice> task, int index, string deviceName)
        {
            try
            {
                ThreadManager.AddAndSetDebugName(DebugNamePrefix + " register \"" + deviceName + "\"");
                var device = task.Result;

                lock (devicesBeingBuilt)
                {
                    devicesBeingBuilt.Remove(deviceName);

                    if (device == null)
                    {
                        trace.TraceEvent(
                            TraceEventType.Warning,
                            0,
                            "BuildRoutingDevice({0}).Register: failed to build routing device.",
                            index);
                    }
                    else if (!RoutingDeviceRegistry.Instance.Register(index, device))
                    {
                        trace.TraceEvent(
                            TraceEventType.Error,
                            0,
                            "BuildRoutingDevice({0}).Register: built routing device \"{1}\" but failed to register.",
                            index,
                            device.DebugName);
                    }
                }
            }
            catch (Exception ex)
            {
                lock (devicesBeingBuilt)
                {
                    // The name is released here too; otherwise it would stay blocked and that
                    // device could never be rebuilt.
                    devicesBeingBuilt.Remove(deviceName);
                }

                trace.TraceEvent(
                    TraceEventType.Error,
                    0,
                    "BuildRoutingDevice({0}).Register: failed with {1}",
                    index,
                    ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void DisposeRoutingDevice(int index)
        {
            trace.TraceEvent(
                TraceEventType.Start,
                0,
                "DisposeRoutingDevice({0})",
                index);

            try
            {
                // Deregistration comes before the asynchronous dispose, so the registry stops
                // offering the device while it is being torn down.
                var device = RoutingDeviceRegistry.Instance.GetDeviceById(index);

                if (device == null)
                {
                    throw new ArgumentException(
                        string.Format(
                            "No known {0} for ID {1}",
                            typeof (RoutingDevice),
                            index));
                }

                RoutingDeviceRegistry.Instance.Deregister(index);
                deviceFactory.DisposeRoutingDeviceAsync(device, new TaskCallbacks
                {
                    BeginTaskCallback = () => ThreadManager.AddAndSetDebugName(DebugNamePrefix + " dispose \"" + device.DebugName + "\""),
                    EndTaskCallback = () => ThreadManager.ClearDebugName()
                });
            }
            finally
            {
                trace.TraceEvent(
                    TraceEventType.Stop,
                    0,
                    "DisposeRoutingDevice({0})",
                    index);
            }
        }

        /// <summary>
        /// Runs ValidateRoutingDevices on whatever thread raises the event; validationLock
        /// serialises overlapping raises.
        /// </summary>
        private void OnAllocatedIndicesChanged(object sender, EventArgs e)
        {
            ValidateRoutingDevices();
        }

        private void OnBrowsedDeviceNameChanged(object sender, NodeEventArgs e)
        {
        }
    }
}
