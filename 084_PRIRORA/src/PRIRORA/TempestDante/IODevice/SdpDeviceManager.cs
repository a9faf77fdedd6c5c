/*
 * Keeps a list of SDP devices, each stored under an integer index, and pushes that list to
 * displays whenever it changes. As a shared MEF part it registers itself as Instance when
 * constructed. Once its imports are satisfied it subscribes to snapshot loads and scans hosts for
 * new SDP-classified entries. Devices come either from hosts found in those scans or from SDP
 * updates. Every change to the dictionary happens inside an action enqueued on
 * DriverOperationQueue, and each action ends by sending the full list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Model;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.UtilsLib;
using SessionDescription = DanteFacade.Browsing.Sdp;

namespace PRIRORA.TempestDante.IODevice
{
    [Export][PartCreationPolicy(CreationPolicy.Shared)]
    public class SdpDeviceManager : IPartImportsSatisfiedNotification
    {
        private static SdpDeviceManager instance;
        /// <summary>
        /// AllowDefault lets composition leave this null, which is why every use goes through ?.
        /// </summary>
        [Import(AllowDefault = true)] private IIntegratesSdpDevicesIntoRouting routing;
        private readonly Dictionary<int, SdpDevice> sdpDevicesByIndex;
        private readonly global::TempestDante.IODevice.SdpDeviceListAssignerFunction sdpDeviceListFunction;

        internal SdpDeviceManager()
        {
            sdpDevicesByIndex = new Dictionary<int, SdpDevice>();
            sdpDeviceListFunction = new global::TempestDante.IODevice.SdpDeviceListAssignerFunction();
            // Set on each construction, so the last constructed instance is the one exposed.
            Instance = this;
        }

        public static SdpDeviceManager Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        private Dictionary<int, SdpDevice> SdpDevicesByIndex
        {
            get { return this.sdpDevicesByIndex; }
        }

        private global::TempestDante.IODevice.SdpDeviceListAssignerFunction SdpDeviceListFunction
        {
            get { return this.sdpDeviceListFunction; }
        }

        #region IPartImportsSatisfiedNotification
        /// <summary>
        /// Runs after composition has filled routing, so the initial scan can already integrate
        /// devices into routing.
        /// </summary>
        public void OnImportsSatisfied()
        {
            NetManager.Instance.Snapshotter.LoadedSnapshot += this.OnSnapshotLoaded;
            this.FindAllSdpDevicesInHosts();
        }
        #endregion

        public void UpdateOrBuildSdpDevice(SessionDescription sdp, NodeNetworkStatus nodeNetworkStatus)
        {
            DriverOperationQueue.Instance.EnqueueAction(delegate
            {
                // Devices are matched by the SDP's Guid, not by their index.
                SdpDevice sdpDevice =
                    this.SdpDevicesByIndex.Values.FirstOrDefault(device => device.Guid.Equals(sdp.Guid));

                // An existing device is updated for any status, but a new one is built only for
                // Added. Other statuses for an unknown Guid change nothing, though the list is
                // still sent.
                if (sdpDevice != null)
                {
                    sdpDevice.UpdateFromSdp(sdp, nodeNetworkStatus);
                    this.routing?.UpdateRoutingData(sdpDevice, nodeNetworkStatus);
                }
                else if (nodeNetworkStatus == NodeNetworkStatus.Added)
                {
                    // Picks the lowest unused index. With keys 0, 1 and 3, the range yields 0, 1,
                    // 2 and stops at 2.
                    int nextFreeIndex = Enumerable.Range(0, int.MaxValue).First(index => !this.SdpDevicesByIndex.ContainsKey(index));
                    SdpDevice newSdpDevice = new SdpDevice(sdp);
                    SdpDevicesByIndex.Add(nextFreeIndex, newSdpDevice);
                    routing?.IntegrateIntoRouting(newSdpDevice);
                    routing?.UpdateRoutingData(newSdpDevice, nodeNetworkStatus);
                }

                this.SdpDeviceListFunction.SendDeviceList(this.SdpDevicesByIndex);
            });
        }

        private void BuildSdpDevice(Host host)
        {
            DriverOperationQueue.Instance.EnqueueAction(delegate
            {
                // The duplicate-host check runs when the queued action executes, not when it is
                // enqueued.
                if (this.SdpDevicesByIndex.Values.Any(sdp => sdp.Host == host))
                {
                    return;
                }

                int index = Enumerable.Range(0, int.MaxValue).First(candidate => !this.SdpDevicesByIndex.ContainsKey(candidate));

                SdpDevice newSdpDevice = new SdpDevice(host);
                this.SdpDevicesByIndex.Add(index, newSdpDevice);
                routing?.IntegrateIntoRouting(newSdpDevice);
                routing?.UpdateRoutingData(newSdpDevice, global::TempestDante.IODevice.FunctionSite.RemoveMenuItem(host.NetStatus));
                this.SdpDeviceListFunction.SendDeviceList(this.SdpDevicesByIndex);
            });
        }

        private void OnSnapshotLoaded(object sender, EventArgs e)
        {
            this.FindAllSdpDevicesInHosts();
        }

        private void FindAllSdpDevicesInHosts()
        {
            // Only hosts with the SDP classification and NetStatus New are built. Each is handed
            // to BuildSdpDevice, which defers the work to the queue.
            foreach (Host host in NetManager.Instance.Hosts.AllHosts.Where(host => host.Classification.Equals(SdpDevice.Classification)
                    && host.NetStatus == NetworkStatus.New))
            {
                this.BuildSdpDevice(host);
            }
        }
    }
}
