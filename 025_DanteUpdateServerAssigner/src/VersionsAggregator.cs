/*
 * Collects firmware version rows for all browsed devices and republishes them as one flat list.
 * Network add and remove events are forwarded to the firmware versioner. When the versioner
 * reports changes, every entry is rebuilt through the version provider, the store is replaced in
 * one step and VersionsChanged is raised. Disposing clears the store and removes the three event
 * subscriptions made by the constructor.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteSerialUpdate;
using PRIRORA.DanteUpdateServer;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Exported both as an init component and as its own type with a shared policy, so the versions
    /// assigner function imports this same instance.
    /// </summary>
    [Export( typeof ( IInitComponent ) )]
    [PartCreationPolicy( CreationPolicy.Shared )]
    [Export]
    sealed internal class VersionsAggregator : IDisposable, IInitComponent
    {
        static private readonly SeverityTraceSource traceSource =
            new SeverityTraceSource(
            "VersionsAggregator" );

        private readonly DeviceFirmwareVersioner firmwareVersioner;
        private readonly VersionProvider versionProvider;
        private readonly DeviceVersionStore versionStore = new DeviceVersionStore();

        [ImportingConstructor]
        private VersionsAggregator( DeviceFirmwareVersioner firmwareVersioner, VersionProvider versionProvider )
        {
            this.firmwareVersioner = firmwareVersioner;
            this.versionProvider = versionProvider;
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded +=
                OnDeviceAdded;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved +=
                OnDeviceRemoved;
            this.firmwareVersioner.FirmwareVersionsChanged += OnVersionsChanged;

            // Devices already present are replayed through OnDeviceAdded after subscribing, so the
            // versioner also learns of devices found before construction.
            var nextDevice = Singleton<NetworkActivityHandler>.Instance.Devices;
            foreach ( var newNetDevice in nextDevice )
            {
                OnDeviceAdded( this, new BrowsedDeviceEventArgs( newNetDevice ) );
            }
        }

        private void OnDeviceAdded( object sender, BrowsedDeviceEventArgs e )
        {
            firmwareVersioner.DeviceAdded( e.Device );
        }

        private void OnDeviceRemoved( object sender, BrowsedDeviceEventArgs e )
        {
            firmwareVersioner.DeviceRemoved( e.Device );
        }

        public VersionData[] Versions
        {
            // Flattens the per-device arrays into one array, taken from a locked copy of the
            // store.
            get { return versionStore.Versions.Values.SelectMany( versions => versions ).ToArray(); }
        }

        private void OnVersionsChanged( object sender, EventArgs e )
        {
            var newNodeDictionary = new System.Collections.Generic.Dictionary<Device, VersionData[]>();

            foreach ( var nodeIdFirmwareVersioning in firmwareVersioner.VersionDataByDevice )
            {
                // Entries whose node id no longer resolves to a device are skipped, so Replace
                // then drops them from the store.
                var device = DeviceExtensions.GetDevice( nodeIdFirmwareVersioning.Key );
                if ( device == null )
                {
                    continue;
                }

                // The device's node id, cast to int, serves as the row's connector.
                var newVersions = versionProvider.CreateVersionData( device, (int) device.NetworkNodeId, nodeIdFirmwareVersioning.Value );

                newNodeDictionary.Add( device, newVersions );
            }

            // The store is replaced before the event is raised, so handlers that read Versions see
            // the new data.
            versionStore.Replace( newNodeDictionary );

            RaiseVersionsChanged();
        }

        public event EventHandler VersionsChanged;

        private void RaiseVersionsChanged()
        {
            // Copying the delegate to a local first avoids a race if the last handler is removed
            // between the null check and the call.
            var networkUpdated = VersionsChanged;
            if ( networkUpdated == null )
            {
                return;
            }

            networkUpdated( this, EventArgs.Empty );
        }

        public void Dispose()
        {
            Dispose( true );
        }

        private void Dispose( bool disposing )
        {
            // Only the explicit Dispose path does cleanup; there is no finaliser route.
            if ( !disposing )
            {
                return;
            }

            // After clearing, Versions returns an empty array until the store is refilled.
            versionStore.Clear();
            firmwareVersioner.FirmwareVersionsChanged -= OnVersionsChanged;
            Singleton<NetworkActivityHandler>.Instance.DeviceRemoved -= OnDeviceRemoved;
            Singleton<NetworkActivityHandler>.Instance.DeviceAdded -= OnDeviceAdded;
        }
    }
}
