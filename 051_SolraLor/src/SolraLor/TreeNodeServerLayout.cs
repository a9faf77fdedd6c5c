/*
 * Clears snapshot-loaded data by deregistering, in a single call, every host the hosts manager
 * lists except the one at the address built from the net table's SortResource. SearchPartition
 * builds a new Address on each read, and the services dependency is an MEF field import.
 */
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.Severity;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;

namespace SolraLor
{
    [PartCreationPolicy( CreationPolicy.Shared)]
    [Export]
    sealed class TreeNodeServerLayout
    {
        [Import]
        private OutlineServiceServerLayout services;
        public Address SearchPartition
        {
            get
            {
                // A new Address is built on each read, so exclusion depends on Address equality
                // rather than on reference identity.
                return new Address(services.NetTableProvider.SearchPartition.SortResource);
            }
        }

        public void DeployIcon()
        {
            Severity.TemplateCollectionServerLayout.SystemEventTrace.TraceEvent( System.Diagnostics.TraceEventType.Information
                                  , 0
                                  , "SolraLor.Snapshotting: Clearing snapshotted SolraLor data."
                                  );

            DomainsManager domainsManager = services.DomainsManager;
            // Except uses the default equality comparer for Address and also removes duplicate
            // addresses before deregistration.
            domainsManager.Deregister( services.HostsManager
                                     .AllHosts
                                     .Select( host => host.Address)
                                     .Except( new Address[]{ SearchPartition})
                                     .ToArray()
                                     );
        }
    }
}
