/*
 * NetManager is the single object through which the rest of the program reaches the net table,
 * snapshotting, file sync and the domain, host, permission, connection, allowed-device and tag
 * managers. Its constructor takes the shared managers from CoreComponentsImporter and builds its
 * own Snapshotter and NetFileSynchronizer. It then registers self-ownership of the local host,
 * hooks tag deregistration and starts file sync. Only after all that does it publish itself as
 * Instance. Post-load configuration steps are collected under a lock on the file synchronizer and
 * run once, when SignalReadyToLoadInitialSolraLorSnapshot triggers the initial snapshot load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.SolraLor.AllowedDevices;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Snapshotting.FileSync;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    public sealed class NetManager
    {
        private static NetManager s_instance;

        /// <summary>
        /// Steps run by LoadInitialSnapshot in the order they were added, each given this manager.
        /// The list is only touched while holding the lock on FileSync.
        /// </summary>
        private readonly List<IPostSnapshotLoadConfigurationStep> m_indentPostSnapshotLoadConfigurationSteps =
            new List<IPostSnapshotLoadConfigurationStep>(); 

        private readonly NetTable           m_netTable;
        private readonly Snapshotter        m_snapshotter;
        private readonly NetFileSynchronizer      m_fileSync;
        private readonly DomainsManager     m_domainsManager;
        private readonly HostsManager       m_hostsManager;
        private readonly PermissionsManager m_permissionsManager;
        private readonly ConnectionsManager m_connectionsManager;
        private readonly AllowedDevicesDatabase m_allowedDevicesDatabase;
        private readonly GlobalTagsRegistry m_globalTagsRegistry;

        

        /// <summary>
        /// Trace source shared by the manager's own code and other classes in this assembly, since
        /// it is internal static.
        /// </summary>
        internal static readonly Severity.SeverityTraceSource s_traceSource = new Severity.SeverityTraceSource( "SolraLor" );
        /// <summary>
        /// Takes the same lock as LoadInitialSnapshot, so an add cannot interleave with the loop
        /// that runs the steps. A step added after the initial snapshot has loaded is not run by
        /// LoadInitialSnapshot, because that method skips everything once HasLoadedInitialSnapshot
        /// is true.
        /// </summary>
        public void RegisterPostSnapshotLoadConfigurationStep( IPostSnapshotLoadConfigurationStep step )
        {
            
            lock ( FileSync )
                m_indentPostSnapshotLoadConfigurationSteps.Add( step );
        }

        public static NetManager Instance
        {
            get
            {
                // s_instance is assigned only as the constructor's last statement. Any use of
                // Instance during construction, or before composition, therefore logs an error and
                // throws.
                if ( s_instance == null )
                {
                    s_traceSource.TraceEvent( TraceEventType.Error, 0, "NetManager was not composed before being called." );
                    throw new InvalidOperationException( "NetManager was not composed before being called." );
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Fields are assigned before RegisterLocalHost and the tag subscription because both go
        /// through the Permissions and Table properties. Each construction overwrites the static
        /// instance with the newest manager.
        /// </summary>
        public NetManager()
        {
            m_netTable          = CoreComponentsImporter.NetTableProvider.NetTable;
            m_hostsManager      = CoreComponentsImporter.HostsManager;
            m_globalTagsRegistry = CoreComponentsImporter.GlobalTagsRegistry;
            m_domainsManager    = CoreComponentsImporter.DomainsManager;
            m_connectionsManager = CoreComponentsImporter.ConnectionsManager;
            m_permissionsManager = CoreComponentsImporter.PermissionsManager;
            m_allowedDevicesDatabase = CoreComponentsImporter.AllowedDevicesDatabase;
            m_snapshotter       = new Snapshotter();
            m_fileSync          = new NetFileSynchronizer( this );

			// Records ownership for the local host's NetID through the permissions manager taken
			// from CoreComponentsImporter.
			this.RegisterLocalHost( LocalHostProviderManager.Instance.LocalHostProvider );
            this.GlobalTagsRegistry.TagDeregistered     += this.OnTagDeregistered;
			m_fileSync.Start();

			s_instance = this;
        }
        
		private void RegisterLocalHost( IProvidesLocalHost localHostProvider )
		{
			this.Permissions.RegisterSelfOwnership( localHostProvider.LocalHost.NetID );
		}

		internal NetTable Table
		{
			get { return m_netTable; }
		}

		public HostID LocalId
		{
			get { return this.Table.LocalId; }
		}
        public HostID LogicalId
        {
            // Taken from the logicals host of LogicalDomainsProviders, not from the net table like
            // LocalId.
            get { return LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address.HostID; }
        }

        public string LocalName
		{
			get { return this.Table.LocalName; }
		}

		public Snapshotter Snapshotter
		{
			get{ return m_snapshotter; }	
		}

        internal NetFileSynchronizer FileSync
		{
			get { return m_fileSync; }
		}


		public DomainsManager Domains
		{
			get { return m_domainsManager; }
		}


		public HostsManager Hosts
		{
			get { return m_hostsManager; }
		}


		public PermissionsManager Permissions
		{
			get { return m_permissionsManager; }
		}


		public ConnectionsManager Connections
		{
			get { return m_connectionsManager; }
		}


		public AllowedDevicesDatabase AllowedDevicesDatabase
		{
			get { return m_allowedDevicesDatabase; }
		}

        public LogicalDevicesRegistry LogicalDevicesRegistry { get { return LogicalDevicesRegistry.Instance; } }

        public GlobalTagsRegistry GlobalTagsRegistry { get { return m_globalTagsRegistry; } }

        private void OnTagDeregistered(object sender, RegistrationEventArgs<GlobalTag> e)
        {
            this.RemoveTagFromEntities(e.Item);
        }

        /// <summary>
        /// Tags are matched by name: every table entity, domain or connection, whose HasTag reports
        /// the deregistered tag's name has that name removed.
        /// </summary>
        private void RemoveTagFromEntities(GlobalTag globalTag)
        {
            String tagToRemove = globalTag.Name;
            foreach (NetEntity entity in this.Table.AllEntities.Where(netEntity => netEntity.HasTag(tagToRemove)))
                entity.RemoveTags(tagToRemove);
        }

        /// <summary>
        /// The whole check-load-configure sequence runs under the FileSync lock. Only the first
        /// call that finds no initial snapshot loads it and runs the steps, and later calls do
        /// nothing.
        /// </summary>
        private void LoadInitialSnapshot()
        {
            lock ( FileSync )
            {
                if ( !FileSync.HasLoadedInitialSnapshot )
                {
                    FileSync.LoadInitialSnapshot();

                    foreach ( IPostSnapshotLoadConfigurationStep step in m_indentPostSnapshotLoadConfigurationSteps )
                    {
                        step.Configure( this );
                    }
                }
            }
        }



        /// <summary>
        /// caller is used only in the trace message. Every signal is logged, but the snapshot loads
        /// and the steps run at most once.
        /// </summary>
        public void SignalReadyToLoadInitialSolraLorSnapshot( Object caller )
        {
            s_traceSource.TraceEvent( TraceEventType.Information, 0, String.Format( "Initial SolraLor snapshot load signalled by {0}", caller ) );
            this.LoadInitialSnapshot();
        }

        public override String ToString()
        {
            var s = new StringBuilder();
            // The result always ends with a line break added by AppendLine.
            s.Append( "I/O Net Manager [local host: \"" + this.LocalName + "\"]" ).AppendLine();
            return s.ToString();
        }
    }

}
