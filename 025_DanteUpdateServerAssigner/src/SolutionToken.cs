/*
 * Keeps the current firmware version data for every browsed device and publishes it to displays.
 * VersionsAggregator forwards device add and remove events from the NetworkActivityHandler
 * singleton to DeviceFirmwareVersioner. When the versioner reports a change, it rebuilds
 * VersionData for each known device, stores it in a VersionDataStore and raises VersionsChanged.
 * VersionsAssignerFunction listens to that event and sends the flattened list to its displays, and
 * it does nothing with its own input.
 */
using DanteFacade.Browsing;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace DanteUpdateServer.Assigner
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IInitComponent))]
    internal sealed class VersionsAggregator : IDisposable, IInitComponent
    {
        public event EventHandler VersionsChanged;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("VersionsAggregator");

        private readonly DeviceFirmwareVersioner firmwareVersioner;
        private readonly VersionDataFactory versionDataFactory;
        private readonly VersionDataStore versionDataStore = new VersionDataStore();

        [ImportingConstructor]
        private VersionsAggregator(
            DeviceFirmwareVersioner firmwareVersioner,
            VersionDataFactory versionDataFactory)
        {
            this.firmwareVersioner = firmwareVersioner;
            this.versionDataFactory = versionDataFactory;
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded += OnDeviceAdded;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved += OnDeviceRemoved;
            this.firmwareVersioner.FirmwareVersionsChanged += OnFirmwareVersionsChanged;

            // Devices already present when the aggregator is built are replayed through
            // OnDeviceAdded, so the versioner learns about them as well as later arrivals.
            foreach (var device in Singleton<NetworkActivityHandler>.Instance.Devices)
            {
                OnDeviceAdded(this, new BrowsedDeviceEventArgs(device));
            }
        }

        private void OnDeviceAdded(object sender, BrowsedDeviceEventArgs e)
        {
            firmwareVersioner.DeviceAdded(e.Device);
        }

        private void OnDeviceRemoved(object sender, BrowsedDeviceEventArgs e)
        {
            firmwareVersioner.DeviceRemoved(e.Device);
        }

        /// <summary>
        /// Flattens the per-device arrays into one array. It reads the store's snapshot copy, so
        /// the order follows that dictionary's enumeration.
        /// </summary>
        public VersionData[] Versions
        {
            get
            {
                return versionDataStore.VersionsByDevice.Values
                    .SelectMany(versions => versions)
                    .ToArray();
            }
        }

        /// <summary>
        /// The whole map is rebuilt on every change. Entries whose key doesn't resolve to a Device
        /// are skipped, and VersionDataStore.Update then drops such devices from the store.
        /// </summary>
        private void OnFirmwareVersionsChanged(object sender, EventArgs e)
        {
            var newVersionData = new Dictionary<Device, VersionData[]>();

            foreach (var versionData in firmwareVersioner.VersionDataByDevice)
            {
                Device device = versionData.Key.GetDevice();

                if (device != null)
                {
                    newVersionData.Add(device, versionDataFactory.CreateVersionData(device, (int)device.NetworkNodeId, versionData.Value));
                }
            }

            versionDataStore.Update(newVersionData);

            // The event is raised only after the store is updated, so handlers that read Versions
            // see the new data.
            OnVersionsChanged();
        }

        private void OnVersionsChanged()
        {
            VersionsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears the stored versions and unsubscribes from all three sources. VersionsChanged
        /// subscribers are left attached.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing) { return; }

            versionDataStore.Clear();
            firmwareVersioner.FirmwareVersionsChanged -= OnFirmwareVersionsChanged;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved -= OnDeviceRemoved;
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded -= OnDeviceAdded;
        }
    }

    [Export(typeof(IInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class VersionsAssignerFunction : AssignerFunction, IInitComponent
    {
        /// <summary>
        /// The Shared import requirement ties this function to the same aggregator instance that
        /// every other shared importer gets. The current versions are sent right away, so displays
        /// have a list before the first change.
        /// </summary>
        [ImportingConstructor]
        private VersionsAssignerFunction(
            [Import(RequiredCreationPolicy = CreationPolicy.Shared)] VersionsAggregator versionsAggregator)
            : base(CreateFunctionId(), DisplayAs.InformationMessage, null, InputValidity.Bad, OutputValidity.BadOnError)
        {
            versionsAggregator.VersionsChanged += OnVersionsChanged;
            SendVersions(versionsAggregator.Versions);
        }

        private static FunctionId CreateFunctionId()
        {
            return new FunctionId("DanteVersions");
        }

        private void OnVersionsChanged(object sender, EventArgs e)
        {
            VersionsAggregator devices = sender as VersionsAggregator;
            SendVersions(devices.Versions);
        }

        private void SendVersions(VersionData[] versions)
        {
            SendToDisplays(new VersionListValueEventArgs(versions));
        }

        /// <summary>
        /// Input is ignored; this function only sends output.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
