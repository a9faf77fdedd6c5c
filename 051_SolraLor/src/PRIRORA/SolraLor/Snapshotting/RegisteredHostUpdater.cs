/*
 * Copies one resolved snapshot host onto its registered counterpart. UpdateRegisteredHost applies
 * the name first, then aliases, then grouping, then registers sub-hosts. The constructor checks
 * its preconditions and captures the registered host's address. Dispose only drops references to
 * the shared objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.UtilsLib;
using SolraLor;
namespace PRIRORA.SolraLor.Snapshotting
{
    internal sealed class RegisteredHostUpdater : DisposableObject
    {
        private SnapshottedHost snapshottedHost;
        private Address address;
        private NetTable registeredNetTable;
        private DomainsManager registeredDomainsManager;


        public RegisteredHostUpdater(
            SnapshottedHost snapshottedHost,
            NetTable registeredNetTable,
            DomainsManager registeredDomainsManager)
        {
            // Both checks throw before any field is assigned. The host must be resolved, because
            // its RegisteredHost address is read straight away.
            if (snapshottedHost.Host == null)
            {
                throw new ArgumentException(
                    "Host provided by snapshotted host is null",
                    nameof(snapshottedHost));
            }
                
            if (!snapshottedHost.IsResolved)
            {
                throw new ArgumentException(
                    "Host ID has not been resolved", 
                    nameof(snapshottedHost));
            }
				
            this.snapshottedHost = snapshottedHost;
            // The address is captured once here and later used as the target for group assignment.
            address = this.snapshottedHost.RegisteredHost.Address;
            this.registeredNetTable = registeredNetTable;
            this.registeredDomainsManager = registeredDomainsManager;
        }


        internal static readonly TraceSource TraceSource =
            NetManager.s_traceSource;
        

        private Host SnapshottedHost
        {
            get { return snapshottedHost.Host; }
        }

        /// <summary>
        /// The using blocks dispose the name updater and the sub-host registerer even if an update
        /// throws. A failure in an earlier step stops the later steps from running.
        /// </summary>
        public void UpdateRegisteredHost()
        {
            using (RegisteredHostNameUpdater propertiesUpdater =
                new RegisteredHostNameUpdater(
                    snapshottedHost,
                    registeredNetTable))
            {
                propertiesUpdater.UpdateName();
            }

            UpdateRegisteredHostAliases();
            UpdateRegisteredHostGrouping();

            using (SubHostsRegisterer subDomainsUpdater =
                new SubHostsRegisterer(
                    snapshottedHost,
                    registeredDomainsManager))
            {
                subDomainsUpdater.RegisterSubHosts();
            }
        }


        /// <summary>
        /// The aliases are deep-cloned so the registered table never shares alias objects with the
        /// snapshot. When the host was matched by substitution, its own snapshot device ID is
        /// appended as an extra alias.
        /// </summary>
        private void UpdateRegisteredHostAliases()
        {
            List<Alias> snapshottedHostAliases =
                SnapshottedHost.Aliases.DeepClones().ToList();

            if (snapshottedHost.IsNewAlias)
            {
                snapshottedHostAliases.Add(
                    new Alias(SnapshottedHost.DeviceID));
            }
            
            registeredNetTable.SetHostAliases(
                snapshottedHost.RegisteredHostId,
                snapshottedHostAliases.ToArray());
        }


        /// <summary>
        /// A snapshot host with a null GroupingID leaves the registered grouping untouched.
        /// </summary>
        private void UpdateRegisteredHostGrouping()
        {
            GroupingID groupingId = SnapshottedHost.GroupingID;

            if (groupingId != null)
            {
                // Note that assigning a group here could potentially
                // throw if the snapshot has inconsistent groupings.
                registeredDomainsManager.AssignToGroup(
                    address,
                    groupingId);
            }
        }


        /// <summary>
        /// References are cleared only on the managed-dispose path, and base.Dispose always runs
        /// because it sits in the finally block.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Remove reference to our snapshotted host data.
                    registeredDomainsManager = null;
                    registeredNetTable = null;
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
