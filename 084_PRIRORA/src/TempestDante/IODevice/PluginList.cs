/*
 * Keeps the keepalive server's monitored devices in line with the Dante device drivers and copies
 * each status the server reports back onto the matching drivers. When a client arrives through
 * UncheckPackage, the class hooks IP-change events on the network adapters behind the configured
 * interfaces, then adopts the client's keepalive server and tells it whether any hooked adapter
 * has IP enabled. ClosePath starts monitoring a driver's device, ReduceBitmap stops it when no
 * other driver shares the name, and DisposeMemory stops monitoring of names that no driver
 * carries. registeredAdapters is locked wherever it is read or changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteDotNet;
using DanteDotNet.Browsing;
using DanteDotNet.ConMon;
using DanteDotNet.Routing;
using DanteFacade.ConMon;
using NetworkUtils;
using Severity;
using TempestDante.NetworkConfig;
using UtilsLib;


#pragma warning disable CS1591

namespace TempestDante.IODevice
{
    sealed internal class PluginList
        : SymbolStream
    {
        private KeepaliveServer keepaliveServer;
        /// <summary>
        /// Holds the adapters whose IpSettingsChanged event is already hooked, so repeated
        /// UncheckPackage calls hook each adapter at most once. UpdateNetworkConnectionAvailable
        /// scans this same set.
        /// </summary>
        private readonly HashSet<NetAdapterId> registeredAdapters = new HashSet<NetAdapterId>();


        private static readonly TraceSource trace =
            new SeverityTraceSource(
                "TempestDante.DevicesKeepaliveConfig",
                 SourceLevels.Information);


        /// <summary>
        /// The setter moves the DeviceStatusUpdated handler from the old server to the new one, so
        /// statuses only ever come from the current server. Assigning the same value returns early,
        /// which leaves the handlers alone and skips the availability push.
        /// </summary>
        private KeepaliveServer Server
        {
            get { return keepaliveServer; }

            set
            {
                if (keepaliveServer == value)
                    return;

                if (keepaliveServer != null)
                    keepaliveServer.DeviceStatusUpdated -= OnDeviceStatusUpdated;

                keepaliveServer = value;

                if (keepaliveServer != null)
                    keepaliveServer.DeviceStatusUpdated += OnDeviceStatusUpdated;

                // The new server, or none, is told the current connectivity at once rather than at
                // the next IP change.
                UpdateNetworkConnectionAvailable();
            }
        }

        /// <summary>
        /// Each read builds a new set from every driver currently known, so callers get a snapshot.
        /// </summary>
        private HashSet<string> KnownDeviceNames
        {
            get
            {
                return new HashSet<String>(
                    DeviceDriverLookup
                    .Instance
                    .AllDevices
                    .Select(deviceDriver => deviceDriver.Name)
                    .Distinct());
            }
        }


        public void ClosePath(DanteDeviceDriver deviceDriver)
        {
            if (deviceDriver == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Device Driver is null.");

                return;
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "Starting Keepalive for device ({0})", deviceDriver.Name);

            var deviceName = deviceDriver.Name;

            if (Server == null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Keepalive Server is null.");

                return;
            }

            // Already monitored, for example because another driver with the same name started it,
            // so the server's last known status is copied. A null from the server becomes Unknown.
            if (Server.IsMonitoringDevice(deviceName))
            {
                trace
                    .TraceEvent(
                        TraceEventType.Verbose, 
                        0, 
                        "Keepalive is already started, so finding out the current state of the device.");

                deviceDriver.DeviceNetworkStatus =
                    Server.GetDeviceNetworkStatus(deviceName) ?? DeviceNetworkStatus.Unknown;

                return;
            }

            // After a successful start, the driver's status is left unchanged until
            // OnDeviceStatusUpdated delivers one.
            if (Server.StartMonitoringDevice(deviceName))
                return;

            trace
                .TraceEvent(
                    TraceEventType.Error,
                    0,
                    "Failed to start keep-alive for Dante device \"{0}\".",
                    deviceName);

            deviceDriver.DeviceNetworkStatus = DeviceNetworkStatus.Unknown;
        }

        public void ReduceBitmap(DanteDeviceDriver deviceDriver)
        {
            UtilsLib.PriroraAssert.Assert(deviceDriver != null);

            var deviceName = deviceDriver.Name;

            // Monitoring continues while any other driver has this name. With two drivers named
            // "Amp1", removing one keeps the keepalive running, and removing the second stops it.
            if (DeviceDriverLookup.Instance.GetDeviceDrivers(deviceName, false).Except(new[] {deviceDriver}).Any())
                return;

            StopKeepalive(deviceName);
        }

        public void DisposeMemory()
        {
            // The known names are taken once before the loop, so each server name is checked
            // against the same set.
            var knownDeviceNames = KnownDeviceNames;

            foreach (
                var deviceName
                in keepaliveServer.DeviceNames.Where(name => !knownDeviceNames.Contains(name))
                )
                StopKeepalive(deviceName);
        }

        private void StopKeepalive(string deviceName)
        {
            PriroraAssert.Assert(deviceName != null);

            // A failed stop is only logged as a warning, and no driver status changes.
            if (Server.StopMonitoringDevice(deviceName))
                return;

            trace
                .TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Failed to stop keep-alive for Dante device \"{0}\".",
                    deviceName);
        }

        private void OnDeviceStatusUpdated(object sender, DeviceStatusEventArgs args)
        {
            PriroraAssert.Assert(args.DeviceName != null);

            var deviceDrivers = DeviceDriverLookup.Instance.GetDeviceDrivers(args.DeviceName, false);

            // A status for a name that no driver carries is dropped before it reaches the device
            // factory.
            if (deviceDrivers.Length == 0)
                return;

            foreach (var deviceDriver in deviceDrivers)
                deviceDriver.DeviceNetworkStatus = args.Status;

            // The factory is told only after every matching driver has the new status, and only if
            // a DeviceFactory exists.
            ProcessorProvider.Instance.Processor.DeviceFactory?.HandleDeviceStatusUpdated(args);
        }

        void SymbolStream.UncheckPackage(Client client)
        {
            // Adapters are hooked before Server is set, so the availability check run by the
            // setter already covers them.
            RegisterForAdapterEvents();

            // A null client, or one without a keepalive server, clears Server and unhooks the
            // status handler from the previous one.
            Server = client?.KeepaliveServer;
        }

        private void RegisterForAdapterEvents()
        {
            if (NicsSelectionInitialiser.Instance.ConfiguredInterfaces == null)
            {
                // Missing interface configuration is an error when running on a console and only
                // verbose output otherwise.
                var eventType =
                    ProcessUtil.IsOnAConsole
                        ? TraceEventType.Error
                        : TraceEventType.Verbose;

                trace
                    .TraceEvent(eventType, 0, "No configured network interfaces on which to register for events.");

                return;
            }

            lock (registeredAdapters)
            {
                var registered = false;

                foreach (
                    var configuredInterface
                    in NicsSelectionInitialiser.Instance.ConfiguredInterfaces
                    )
                {
                    var interfaceName = configuredInterface.Value.Name;

                    // Every NetAdapterId value is tried against each configured interface. An
                    // adapter counts as matching when its ConnectionName equals the interface name
                    // exactly.
                    foreach (var adapterId in (NetAdapterId[]) Enum.GetValues(typeof(NetAdapterId)))
                    {
                        if (registeredAdapters.Contains(adapterId))
                            continue;

                        var adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterId);

                        if (adapterConfig == null || !adapterConfig.ConnectionName.Equals(interfaceName))
                            continue;

                        registeredAdapters.Add(adapterId);

                        adapterConfig.IpSettingsChanged += OnIpSettingsChanged;

                        registered = true;
                    }
                }

                if (!registered)
                {
                    trace
                        .TraceEvent(
                            TraceEventType.Error,
                            0,
                            "Unable to register for events on any configured network interface.");
                }
            }
        }

        private void UpdateNetworkConnectionAvailable()
        {
            var available = false;

            lock (registeredAdapters)
            {
                foreach (var adapterId in registeredAdapters)
                {
                    var adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterId);

                    // A missing config, or IpEnabled being false or null, counts as unavailable.
                    // The first adapter with IP enabled ends the scan: with A disabled and B
                    // enabled, the result is true.
                    if (adapterConfig?.CurrentIpSettings.IpEnabled != true)
                        continue;

                    available = true;

                    break;
                }
            }

            // This runs outside the lock. Without a server, the computed value is discarded.
            Server?.InformDanteNetworkConnectionAvailable(available);
        }

        private void OnIpSettingsChanged(object sender, IpSettingsChangeEventArgs args)
        {
            UpdateNetworkConnectionAvailable();
        }
    }
}
