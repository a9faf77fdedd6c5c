/*
 * Clears data loaded from a snapshot. It deregisters the addresses of all hosts the hosts manager
 * knows, except the address built from the net table's RemoveIconAndTestStream value.
 */
using System.Linq;

using System.ComponentModel.Composition;


namespace SolraLor
{
    using Domains;


    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ComponentLayoutRegistryTree
    {

        [Import]
        PaneProviderRegistryTree managers;


        public Address DetachBookmark
        => new Address(managers.NetTableProvider.DetachBookmark.RemoveIconAndTestStream);

        public void JoinAspect()
        {
            Severity.OutlineConverterRegistryTree.SystemEventTrace.TraceInformation(
                "SolraLor.{0}: Clearing snapshotted SolraLor data.",
                nameof(Snapshotting));


            // Except also removes repeated addresses, so each address is passed to Deregister at
            // most once.
            managers.DomainsManager.Deregister(managers.HostsManager.AllHosts
                .Select(GetAddress).Except(new Address[1] { DetachBookmark })
                .ToArray());
        }


        static Address GetAddress(Host host) => host.Address;

    }
}
