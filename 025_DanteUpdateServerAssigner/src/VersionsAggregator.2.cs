/*
 * Keeps a per-device snapshot of firmware version data and announces when it changes. Network
 * device add and remove events are forwarded to the firmware versioner. When the versioner reports
 * changed firmware versions, the whole snapshot is rebuilt through the converter, stored in the
 * VersionStore, and VersionsChanged is raised. AvailableVersions flattens the stored snapshot for
 * consumers, and Dispose undoes the subscriptions.
 */
using System.ComponentModel.Composition;
using System.Linq;
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.SerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Periodically queries the devices on the network for available versions.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IInitComponent))]
    [Export]
    internal sealed class VersionsAggregator : IDisposable, IInitComponent
    {
        private readonly DeviceFirmwareVersioner firmwareVersioner;
        private readonly VersionDataConverter converter;
        private static readonly SeverityTraceSource log = new SeverityTraceSource
            ("VersionsAggregator");
        private readonly VersionStore versionStore = new VersionStore();
        [ImportingConstructor]
        private VersionsAggregator(DeviceFirmwareVersioner firmwareVersioner, VersionDataConverter
            converter)
        {
            this.firmwareVersioner = firmwareVersioner;
            this.converter = converter;
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded += OnDeviceAdded;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved += OnDeviceRemoved;
            this.firmwareVersioner.FirmwareVersionsChanged += OnFirmwareVersionsChanged;
            // Devices already on the network before this instance subscribed get no DeviceAdded
            // event, so they are replayed through the same handler.
            foreach (Device device in Singleton<NetworkActivityHandler>.Instance.Devices)
            {
                OnDeviceAdded(this, new BrowsedDeviceEventArgs(device));
            }
        }

        private void OnDeviceAdded(object sender,
            BrowsedDeviceEventArgs args)
        {
            firmwareVersioner.DeviceAdded((args).Device);
        }

        private void OnDeviceRemoved(object sender, BrowsedDeviceEventArgs args)
        {
            firmwareVersioner.DeviceRemoved((args).Device);
        }

        /// <summary>
        /// Gets the currently available updates.
        /// </summary>
        public VersionData[] AvailableVersions
        {
            get
            {
                // Reads a copy of the store's dictionary, taken under its lock with null arrays
                // left out, so flattening here is unaffected by a concurrent SetVersions.
                return versionStore.Versions.Values.SelectMany(versions => versions)
                    .ToArray();
            }
        }

        private void OnFirmwareVersionsChanged(object sender, EventArgs args)
        {
            Dictionary<Device, VersionData[]> versions = new Dictionary<Device, VersionData[]>();
            // Builds a complete new map from the versioner's current data instead of patching the
            // old one; SetVersions then drops devices absent from it.
            foreach (KeyValuePair<DeviceId, DeviceFirmwareVersioner.FirmwareVersionData> entry
                in firmwareVersioner.VersionDataByDevice)
            {
                Device device = entry.Key.GetDevice();
                // Entries whose DeviceId no longer resolves to a browsed device are skipped.
                if (device != null)
                {
                    versions.Add(device, converter.GetVersionData(device, (int)device.NetworkNodeId, entry.Value));
                }
            }
            versionStore.SetVersions(versions);
            // Raised after the store is updated, so handlers reading AvailableVersions see the new
            // data.
            RaiseVersionsChanged();
        }

        /// <summary>
        /// Notifies that <seealso cref="AvailableVersions" /> has finished changing.
        /// </summary>
        public event EventHandler VersionsChanged;
        private void RaiseVersionsChanged()
        {
            VersionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clean ups the system resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Empties the store and detaches from the versioner and network events, so this
                // instance stops rebuilding and notifying.
                versionStore.Clear();
                firmwareVersioner.FirmwareVersionsChanged -= OnFirmwareVersionsChanged;
                Singleton<NetworkActivityHandler>.Instance.DeviceRemoved -= OnDeviceRemoved;
                Singleton<NetworkActivityHandler>.Instance.DeviceAdded -= OnDeviceAdded;
            }
        }
    }
}
