/*
 * Copies one resolved snapshotted host's data onto the registered host it maps to. The constructor
 * rejects a snapshotted host whose Host is null or that is not yet resolved, and reads the
 * registered address once. RegisterDeploymentAndClearServer then runs a fixed sequence: the name
 * step through ConfigGroupAttribute, the alias list written to the net table, the grouping
 * assigned through the domains manager, and finally the ProjectLayoutGroupAttribute step. Dispose
 * drops the references to the host, net table and domains manager.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;
    using PRIRORA.SolraLor.Hosts;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;

    internal sealed class BitmapSiteGroupAttribute : DisposableObject
    {
        /// <summary>
        /// Both checks run before any field is set, so a rejected argument leaves no partly built
        /// instance.
        /// </summary>
        public BitmapSiteGroupAttribute(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
            {
                throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
            }

            if (!snapshottedHost.IsResolved)
            {
                throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
            }

            this.snapshottedHost = snapshottedHost;
            // Read once here, so UpdateGrouping uses this stored address rather than reading the
            // registered host again.
            registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }
        internal static readonly TraceSource managerCache = NetManager.handlerCount;
        private SnapshottedHost snapshottedHost;
        private Address registeredAddress;
        private NetTable netTable;
        private DomainsManager domainsManager;
        private Host SnapshotHost
        {
            get { return snapshottedHost.Host; }
        }
		/// <summary>
		/// Each helper is created, called once and disposed by its using block before the next step
		/// starts.
		/// </summary>
		public void RegisterDeploymentAndClearServer()
		{
			using (ConfigGroupAttribute configGroupAttribute = new ConfigGroupAttribute(this.snapshottedHost, this.netTable))
			{
				configGroupAttribute.LoadAssemblyAndClearServer();
			}
			this.UpdateAliases();
			this.UpdateGrouping();
			using (ProjectLayoutGroupAttribute projectLayoutGroupAttribute = new ProjectLayoutGroupAttribute(this.snapshottedHost, this.domainsManager))
			{
				projectLayoutGroupAttribute.GenerateComponentAndClearServer();
			}
		}
        private void UpdateAliases()
        {
            // The net table gets the whole array, which is the snapshot host's aliases plus, when
            // IsNewAlias is set, one built from the device ID. For example, two aliases and
            // IsNewAlias true gives three entries.
            List<Alias> list = SnapshotHost.Aliases.DeepClones().ToList();
            if (snapshottedHost.IsNewAlias)
            {
                list.Add(new Alias(SnapshotHost.DeviceID));
            }

            netTable.SetHostAliases(snapshottedHost.RegisteredHostId, list.ToArray());
        }
        private void UpdateGrouping()
        {
            GroupingID groupingId = SnapshotHost.GroupingID;
            // A null grouping ID means AssignToGroup is not called at all.
            if (groupingId != null)
            {
                domainsManager.AssignToGroup(registeredAddress, groupingId);
            }
        }
        /// <summary>
        /// References are cleared only on the managed path, and base.Dispose sits in finally so it
        /// runs even if clearing throws.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    domainsManager = null;
                    netTable = null;
                    snapshottedHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
