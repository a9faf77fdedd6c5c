/*
 * Removes Dante device drivers from the system in three ways: by full or partial name, all drivers
 * that are not online, or automatically when NetManager reports a host address unregistered. Every
 * path ends in PurgeDevice, which logs the removal and hands the driver to the injected
 * destroyer's TearDownDeviceDriver. The class is a shared MEF part, and its constructor subscribes
 * it to DomainUnregistered, so the automatic path works as soon as the part is composed. The
 * name-based path refuses to remove online drivers. The host-based path does not check online
 * status.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.Severity;

namespace PRIRORA.TempestDante.IODevice.Destruction
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class Purger
    {
        /// <summary>
        /// The subscription made here is never removed, so this instance keeps receiving
        /// DomainUnregistered events for as long as NetManager.Instance lives.
        /// </summary>
        [ImportingConstructor]
        private Purger(global::TempestDante.IODevice.DeviceDriverDestroyer deviceDriverDestroyer)
        {
            this.deviceDriverDestroyer = deviceDriverDestroyer;
            // Destroy the driver for a device when it disappears from the Dante device list.
            NetManager.Instance.Domains.DomainUnregistered += OnDomainUnregistered;
        }
        private readonly global::TempestDante.IODevice.DeviceDriverDestroyer deviceDriverDestroyer;

        private static readonly SeverityTraceSource traceSource = new("TempestDante.IODevice.Destruction.Purger", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// Builds the log text for a driver, writing "no ID" when DeviceId is null so log lines
        /// still show which entry was removed.
        /// </summary>
        private static string Describe(DanteDeviceDriver deviceDriver)
        {
            return string.Format("driver for Dante device \"{0}\" ({1})", deviceDriver.Name, deviceDriver.DeviceId ?? "no ID");
        }

        /// <summary>
        /// Returns how many matched drivers were purged. resolvedName ends as the name of the last
        /// matched driver, even if that driver was skipped as online, or empty when nothing
        /// matched. Example: two matches where the first is offline and the second online returns
        /// 1, and resolvedName is the second driver's name.
        /// </summary>
        public uint PurgeDevicesByName(string fullOrPartialDeviceName, out string resolvedName)
        {
            resolvedName = string.Empty;
            uint nameCount = 0;

            foreach (DanteDeviceDriver driver in DeviceDriverLookup.Instance.GetDeviceDrivers(fullOrPartialDeviceName, true))
            {
                resolvedName = driver.Name;
                if (driver.NodeNetworkStatus == NodeNetworkStatus.Online)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Not removing {0} because it is still online.", Describe(driver));
                    continue;
                }

                // PurgeDevice always returns true, so the count equals the number of matched
                // drivers that were not online.
                if (PurgeDevice(driver))
                {
                    ++nameCount;
                }
            }

            return nameCount;
        }

        public int PurgeAllDevicesNotOnline()
        {
            // ToArray builds the complete offline list before any teardown runs, so purging does
            // not happen while AllDevices is still being enumerated. Because PurgeDevice always
            // returns true, Count equals the number of offline drivers.
            return DeviceDriverLookup.Instance.AllDevices.Where(driver => driver.NodeNetworkStatus != NodeNetworkStatus.Online)
                .ToArray()
                .Where(PurgeDevice)
                .Count();
        }

        /// <summary>
        /// Always returns true. An exception thrown by the teardown propagates to the caller
        /// instead of producing false.
        /// </summary>
        public bool PurgeDevice(DanteDeviceDriver deviceDriver)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Removing {0}.", Describe(deviceDriver));

            deviceDriverDestroyer.TearDownDeviceDriver(deviceDriver);
            return true;
        }
        /// <summary>
        /// Finds the first driver whose NetHost address equals the unregistered host. Drivers with
        /// no NetHost compare as false through the null-conditional. When no driver matches,
        /// nothing happens.
        /// </summary>
        private void PurgeDeviceOnHost(HostID hostID)
        {
            Address address = new(hostID);
            DanteDeviceDriver driver = DeviceDriverLookup.Instance.AllDevices
                .FirstOrDefault(candidate =>
                {
                    SolraLor.Domains.Host host = candidate.NetHost;
                    return host?.Address.Equals(address) ?? false;
                });

            if (driver == null)
                return;

            traceSource.TraceEvent(TraceEventType.Information, 0, "Automatically purging {0} from the system.", Describe(driver));
            PurgeDevice(driver);
        }
        private void OnDomainUnregistered(object sender, RegistrationEventArgs<Address> e)
        {
            // Only host IDs lead to a purge; any other kind of unregistered address is ignored.
            Address earliestSeenNetId = e.Item;

            // Only process removal of hosts.
            if (!earliestSeenNetId.IsHostID)
                return;

            PurgeDeviceOnHost(earliestSeenNetId.HostID);
        }
    }
}
