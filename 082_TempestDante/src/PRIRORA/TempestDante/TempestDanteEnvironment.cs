/*
 * Base for a Dante runtime environment that holds the process's ConMon client and an optional
 * metering server. Start and Stop change the client and the server's state under one lock, then
 * call the HandleConMonClientChanged hook outside it. StartBrowsing subscribes to the shared Dante
 * browser and forwards node changes that pass NodeFilters to the NetworkActivityHandler a subclass
 * supplies. Subclasses also provide Name and may override the feature flags.
 */
using System;
using System.Linq;

namespace PRIRORA.TempestDante
{
    public abstract class
        TempestDanteEnvironment
    {
        #region Constructor(s).

        /// <summary>
        /// With a null server, MeteringIsEnabled is false by default and Start and Stop skip
        /// metering. The private setter fixes the server for the environment's lifetime.
        /// </summary>
        protected TempestDanteEnvironment(IServesMetering meteringServer = null)
        {
            MeteringServer = meteringServer;
        }
        #endregion Constructor(s).

        #region Properties

        public abstract string
            Name
        { get; }

        /// <summary>
        /// True only between a Start and the next Stop, since only those two methods set
        /// ConMonClient.
        /// </summary>
        public bool
            ClientIsAvailable
        { get { return null != ConMonClient; } }

        /// <summary>
        /// An override can turn metering off even when a server exists: Start checks both the
        /// server and this flag, while Stop stops any server it has.
        /// </summary>
        public virtual bool
            MeteringIsEnabled
        { get { return null != MeteringServer; } }
        
        public virtual bool
            SerialIsEnabled
        { get { return false; } }

        public virtual bool
            VendorBroadcastIsEnabled
        { get { return false; } }

        /// <summary>
        /// Null means no filtering, so Handles accepts every node.
        /// </summary>
        public virtual NodeFilterSpecification NodeFilters { get { return null; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Starts the Dante runtime's event loop (a second start does nothing), takes the process's
        /// ConMon client (DanteAPI.ConMonClient, which the environments hand on) and starts the
        /// metering server on it.
        /// </summary>
        internal void Start()
        {
            // Serializes Start and Stop so the client reference and the metering server's state
            // change together.
            lock (m_lock)
            {
                DanteDotNet.DanteAPI.DanteRuntime.Start();
                ConMonClient = DanteDotNet.DanteAPI.ConMonClient;

                // The keep-alive server of the process's client runs on TempestDante's keep-alive queue.
                if (ConMonClient.KeepaliveEnvironment == null)
                    ConMonClient.KeepaliveEnvironment = global::TempestDante.ConMonClientFactory.CreateKeepaliveEnvironment();

                var server = MeteringServer;

                if (server != null && MeteringIsEnabled)
                    server.Start();
            }

            // Runs after the lock is released, so overrides do not hold m_lock. Unlike Stop, Start
            // calls this on every call, even when already started.
            HandleConMonClientChanged();
        }

        internal void Stop()
        {
            lock (m_lock)
            {
                // Returns when not started or already stopped, which also skips the hook.
                if (ConMonClient == null) return;

                // The metering server is stopped but still referenced, so a later Start starts it
                // again.
                if (MeteringServer != null)
                    MeteringServer.Stop();
                ConMonClient = null;
            }

            HandleConMonClientChanged();
        }

        protected virtual void HandleConMonClientChanged()
        {
        }

        /// <summary>
        /// Has a routing device opened for each Dante device browsed (DanteAPI.Devices), and hands the
        /// browser's node changes that pass NodeFilters to NetworkActivityHandler.
        /// </summary>
        internal void StartBrowsing()
        {
            _ = DanteDotNet.DanteAPI.Devices;
            var browser = DanteDotNet.DanteAPI.Browser;
            browser.NodeAdded += OnNodeAdded;
            browser.NodeModified += OnNodeModified;
            browser.NodeRemoved += OnNodeRemoved;
            browser.NodeNetworkStatusChanged += OnNodeNetworkStatusChanged;
        }

        internal void StopBrowsing()
        {
            // Must remove the same four handlers StartBrowsing added so that node events stop
            // arriving.
            var browser = DanteDotNet.DanteAPI.Browser;
            browser.NodeAdded -= OnNodeAdded;
            browser.NodeModified -= OnNodeModified;
            browser.NodeRemoved -= OnNodeRemoved;
            browser.NodeNetworkStatusChanged -= OnNodeNetworkStatusChanged;
        }

        private bool Handles(DanteFacade.Browsing.NetworkNode node)
        {
            var filters = NodeFilters;
            // A node passes only if a handler exists and either there are no filters or at least
            // one filter's predicate accepts it. For example, a node rejected by filter A but
            // accepted by filter B is forwarded.
            return NetworkActivityHandler != null && (filters == null || filters.Filters.Any(filter => filter.Predicate(node)));
        }

        private void OnNodeAdded(object sender, DanteDotNet.Browsing.NodeEventArgs e)
        {
            if (Handles(e.Node)) NetworkActivityHandler.ProcessNodeDetected(e.Node);
        }

        private void OnNodeModified(object sender, DanteDotNet.Browsing.NodeEventArgs e)
        {
            if (Handles(e.Node)) NetworkActivityHandler.ProcessNodeModified(e.Node);
        }

        private void OnNodeRemoved(object sender, DanteDotNet.Browsing.NodeEventArgs e)
        {
            if (Handles(e.Node)) NetworkActivityHandler.ProcessNodeRemoved(e.Node);
        }

        private void OnNodeNetworkStatusChanged(object sender, DanteDotNet.Browsing.NodeNetworkStatusEventArgs e)
        {
            // Only devices get network-status notifications. Other node kinds are dropped before
            // filtering, and the status is cast to the browsing DeviceNetworkStatus type.
            if (e.NetworkNode is DanteFacade.Browsing.Device device && Handles(device))
                NetworkActivityHandler.ProcessDeviceNetworkStatusChanged(device, (DanteDotNet.Browsing.DeviceNetworkStatus)e.NodeNetworkStatus);
        }
        #endregion Methods

        #region Private Fields

        private readonly object m_lock = new object();

        private IServesMetering m_meteringServer;

        private DanteDotNet.ConMon.Client m_conMonClient;

        private static readonly PRIRORA.Severity.SeverityTraceSource s_trace =
                new Severity.SeverityTraceSource("TempestDante.ConMonClient",true);

        #endregion Private Fields

        #region TempestDanteEnvironment Members

        protected IServesMetering MeteringServer { get { return m_meteringServer; }
             private set { m_meteringServer = value; } }

        protected internal DanteDotNet.ConMon.Client ConMonClient { get { return m_conMonClient; }
            private set { m_conMonClient = value; } }

        /// <summary>
        /// While this returns null, Handles rejects every node.
        /// </summary>
        protected internal abstract IHandlesNetworkActivity
            NetworkActivityHandler
                { get; }
        #endregion
    }
}
