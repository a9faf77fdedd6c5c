/*
 * A single shared environment, exported through MEF, that connects Dante network browsing to this
 * program's device handling. The constructor allows only one instance, which ExitLine then
 * returns. Node events go to the base class first and are then routed by kind: Dante-enabled
 * Devices go to the imported deviceNodeHandler, and SDP status changes go to the SdpDeviceManager.
 * When the ConMon client changes, each imported IconInfo is sent UnregisterPage, and
 * ClientAvailable is raised if a client now exists. Configuration can switch metering off and
 * decides whether SDPs are browsed.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade.Browsing;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib;

namespace TempestDante.IODevice
{
    [Export(typeof(TempestDanteEnvironment)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TextFileLayout :
        TempestDanteEnvironment,
        IProvidesConMonClient
    {
        #region Construction
        private TextFileLayout() : base(MeteringServer.Instance)
        {
            // The test and the assignment share the lock, so two concurrent constructions cannot
            // both pass the null check; the second one throws InvalidOperationException.
            lock (lockObject)
            {
                if (instance != null)
                {
                    throw new InvalidOperationException(GetType() + " has already been initialised");
                }
                instance = this;
            }
        }
        #endregion

        #region Imported proerties
        [Import]
        private SdpDeviceManager SdpDeviceManager
        {
            get { return sdpDeviceManager; }
            set { sdpDeviceManager = value; }
        }
        #endregion

        #region Public static properties
        internal static TextFileLayout ExitLine
        {
            get
            {
                lock (lockObject)
                {
                    // Asserts that the constructor has already run, under the same lock that
                    // guards the assignment of instance.
                    PriroraAssert.Assert(instance != null,
                                     "IODeviceDanteEnvironment Instance used before construction.");

                    return instance;
                }
            }
        }
        #endregion

        #region Public properties
        public override bool MeteringIsEnabled
        {
            get
            {
                //check if our config settings are disabled
                if (!EnvironmentConfigurationSpecifier.Instance.MeteringIsEnabled)
                {
                    return false;
                }

                // Configuration can only switch metering off; when configuration allows it, the
                // base class still decides.
                return base.MeteringIsEnabled;
            }
        }
        #endregion

        #region Private/Protected properties
        protected override bool BrowseForSdps
        {
            get
            {
                // Configuration alone decides whether SDPs are browsed; the base value is not
                // consulted.
                return EnvironmentConfigurationSpecifier.Instance.BrowseForSdps;
            }
        }
        #endregion

        #region Override DanteEnvironment
        /// <summary>
        /// Handler for the conmon client being changed.
        /// </summary>
        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();
            // The base handler runs first, and then every imported handler is given the current
            // client, which is null when the client has gone away.
            foreach (IconInfo deviceInstalledHandler in conMonClientHandlers)
            {
                deviceInstalledHandler.UnregisterPage(DanteAPI.ConMonClient);
            }

            if (DanteAPI.ConMonClient != null)
            {
                // The delegate is copied so that a concurrent unsubscribe cannot null it between
                // the test and the call. Subscribers are notified only when a client exists.
                var controllerProcess = clientAvailable;
                controllerProcess?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks whether the device is Dante enabled.
        /// </summary>
        private bool RebuildNode(Device windowID)
        {
            return windowID.IsDanteEnabled;
        }

        /// <summary>
        /// Notification that a node was added; Dante enabled devices are passed on.
        /// </summary>
        protected override void ProcessNodeAdded(NetworkNode node)
        {
            // Base processing comes before routing in all three node handlers. Non-Device nodes
            // and devices that are not Dante enabled get only the base handling.
            base.ProcessNodeAdded(node);

            var device = node as Device;
            if (device != null && RebuildNode(device))
            {
                deviceNodeHandler.SelectSolution(device);
            }
        }

        /// <summary>
        /// Notification that a node was modified; Dante enabled devices are passed on.
        /// </summary>
        protected override void ProcessNodeModified(NetworkNode node)
        {
            base.ProcessNodeModified(node);

            var device = node as Device;
            if (device != null && RebuildNode(device))
            {
                // Modified devices go to the same SelectSolution call as added ones.
                deviceNodeHandler.SelectSolution(device);
            }
        }

        /// <summary>
        /// Notification that a node's network status changed; Dante enabled devices and SDPs are updated.
        /// </summary>
        protected override void ProcessNodeNetworkStatusChanged(NetworkNode node,
                                                                NodeNetworkStatus nodeNetworkStatus)
        {
            base.ProcessNodeNetworkStatusChanged(node, nodeNetworkStatus);

            var device = node as Device;
            if (device != null)
            {
                if (RebuildNode(device))
                {
                    // Unlike add and modify, a status change passes the new network status on
                    // together with the device.
                    deviceNodeHandler.DeployDeployment(device, nodeNetworkStatus);
                }
            }
            else
            {
                // Only nodes that are not Devices are tested as Sdp, so a node that is neither
                // gets only the base handling.
                var sdp = node as Sdp;
                if (sdp != null)
                {
                    // This goes through the imported property, so MEF must have set
                    // sdpDeviceManager before any SDP status change arrives.
                    SdpDeviceManager.UpdateOrBuildSdpDevice(sdp, nodeNetworkStatus);
                }
            }
        }
        #endregion

        #region IProvidesConMonClient members
        Client IProvidesConMonClient.Client
        {
            // Both explicit members read DanteAPI directly, so they report the current client
            // state rather than a cached value.
            get { return DanteAPI.ConMonClient; }
        }

        public event EventHandler ClientAvailable
        {
            add
            {
                EventHandler eventHandler = this.clientAvailable;
                EventHandler comparand;
                // Compare-and-swap retry loop: the combine is redone on the newer delegate
                // whenever another thread changed the field between the read and the swap.
                do
                {
                    comparand = eventHandler;
                    var updatedProcessGroup =
                        (EventHandler)
                        Delegate.Combine(comparand, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.clientAvailable, updatedProcessGroup, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler eventHandler = this.clientAvailable;
                EventHandler comparand;
                // Removing a handler that was never added leaves the delegate unchanged.
                do
                {
                    comparand = eventHandler;
                    var updatedProcessGroup =
                        (EventHandler)
                        Delegate.Remove(comparand, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.clientAvailable, updatedProcessGroup, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        bool IProvidesConMonClient.ClientIsAvailable
        {
            get { return DanteAPI.ConMonClientExists; }
        }
        #endregion

        #region Private vars
        /// <summary>
        /// A static lock that guards the static instance field in both the constructor and
        /// ExitLine.
        /// </summary>
        private static readonly Object
            lockObject = new Object();

        /// <summary>
        /// Receives every added, modified or status-changed Device that is Dante enabled.
        /// </summary>
        [Import]
        private Selection deviceNodeHandler;

        /// <summary>
        /// Collects every IconInfo export; each one is sent UnregisterPage whenever the ConMon
        /// client changes.
        /// </summary>
        [ImportMany]
        private IEnumerable<IconInfo> conMonClientHandlers;
        private SdpDeviceManager sdpDeviceManager;
        private static TextFileLayout instance;

        #endregion

        /// <summary>
        /// Holds the ClientAvailable subscribers. It is written only through the compare-and-swap
        /// accessors and read once each time the event is raised.
        /// </summary>
        private EventHandler clientAvailable;
    }
}
