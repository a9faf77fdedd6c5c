using System;

namespace PRIRORA.TempestDante
{
    public abstract class
        RemoteClient
    {
        #region Constructor(s).

        protected RemoteClient(IServesMetering meteringServer = null)
        {
            MeteringServer = meteringServer;
        }
        #endregion Constructor(s).

        #region Properties

        public abstract string
            Name
        { get; }

        /// <summary>
        /// A client counts as active exactly while it holds a connection-monitoring client, set in
        /// Start and cleared in Stop.
        /// </summary>
        public bool
            IsActive
        { get { return null != ConMonClient; } }

        /// <summary>
        /// Metering is enabled only when a metering server was supplied at construction.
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
        /// Null means the client accepts every node.
        /// </summary>
        public virtual NodeFilterSpecification NodeFilters { get { return null; } }

        #endregion Properties

        #region Methods

        internal void Start(DanteDotNet.Environment environment)
        {
            lock (m_lock)
            {
                // The config is disposed once the client has been built from it, so settings must
                // be applied inside this block.
                using (var clientConfig = new DanteDotNet.ConMon.ClientConfig(Name)
                {
                    RequestLimit = ConMonRequestLimit
                })
                {
                    clientConfig.SetMeteringChannelEnabled(MeteringIsEnabled);
                    clientConfig.SetVendorBroadcastChannelEnabled(VendorBroadcastIsEnabled);
                    clientConfig.SetSerialChannelEnabled(SerialIsEnabled);

                    ConMonClient = new DanteDotNet.ConMon.Client(
                                                                 clientConfig, environment, m_vendorHandlers, s_trace);
                }

                // Connection to the server is requested only after the client exists and before
                // the metering server is given it.
                ConMonClient.AutoConnectToServer();

                var server = MeteringServer;

                if (server != null)
                    server.ConMonClient = ConMonClient;
            }

            // Raised outside the lock so overrides cannot deadlock against Start or Stop.
            HandleConMonClientChanged();
        }

        internal void Stop()
        {
            lock (m_lock)
            {
                // Stop without a prior Start does nothing and raises no change.
                if (ConMonClient == null) return;

                // The metering server is disposed here but still referenced, so a later Start
                // hands the disposed server the new client.
                if (MeteringServer != null)
                    MeteringServer.Dispose();
                if (ConMonClient != null)
                    ConMonClient.Dispose();
                ConMonClient = null;
            }

            HandleConMonClientChanged();
        }

        protected virtual void HandleConMonClientChanged()
        {
        }
        #endregion Methods

        #region Private Fields

        private readonly object m_lock = new object();

        private IServesMetering m_meteringServer;

        private DanteDotNet.ConMon.Client m_conMonClient;

        private static readonly PRIRORA.Severity.SeverityTraceSource s_trace =
                new Severity.SeverityTraceSource("TempestDante.ConMonClient",true);

        /// <summary>
        /// Passed to the connection-monitoring client as its request limit.
        /// </summary>
        private const uint ConMonRequestLimit = 40;

        #endregion Private Fields

        #region Fields

        #pragma warning disable 649

        /// <summary>
        /// Filled by composition; only clients created through the container get vendor handlers,
        /// others pass null.
        /// </summary>
        [System.ComponentModel.Composition.Import(RequiredCreationPolicy = System.ComponentModel.Composition.CreationPolicy.Shared)]
        private DanteDotNet.ConMon.VendorMessageHandlerCollection m_vendorHandlers;

        #pragma warning restore 649

        #endregion Fields
        #region RemoteClient Members

        protected IServesMetering MeteringServer { get { return m_meteringServer; }
             private set { m_meteringServer = value; } }

        protected internal DanteDotNet.ConMon.Client ConMonClient { get { return m_conMonClient; }
            private set { m_conMonClient = value; } }

        protected internal abstract IHandlesNetworkActivity
            NetworkActivityHandler
                { get; }
        #endregion
    }
}
