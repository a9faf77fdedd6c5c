namespace SolraLor;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using System.Collections.Generic;
using System.Linq;
using Logicals = PRIRORA.SolraLor.Logicals;

/// <summary>
/// Collects the addresses of network data to be cleared, excluding the local and logicals hosts.
/// </summary>
internal sealed class ControlCollection
{
    /// <summary>
    /// Host addresses that are never cleared, fixed at construction time from the local net table
    /// ID and the logicals host.
    /// </summary>
    private readonly HashSet<Address> excludedAddresses;

    /// <summary>
    /// ControlCollection constructor.
    /// </summary>
    internal ControlCollection()
    {
        excludedAddresses = new()
        {
            new(CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
            Logicals.LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
        };
    }

    /// <summary>
    /// Gets the addresses of the hosts that are not online and of the subhosts.
    /// </summary>
    public HashSet<Address> ProcessContext => new(EnumerateAddressesToClear());

    /// <summary>
    /// Lazily yields non-online hosts first, then every subhost. Duplicates are possible, and the
    /// HashSet built by ProcessContext removes them.
    /// </summary>
    private IEnumerable<Address> EnumerateAddressesToClear()
    {
        foreach (Host host in
            from host in CoreComponentsImporter.HostsManager.AllHosts
            where IsClearable(host)
            select host)
        {
            yield return host.Address;
        }

        foreach (Address subHostAddr in
            from subHost in Logicals.LogicalDomainsProviders.Instance.SubHostDomainsProvider.ResolveDomain
            select subHost.Address)
        {
            yield return subHostAddr;
        }
    }

    private bool IsClearable(Host host)
    {
        // Excluded hosts are kept even when they are offline, so the local and logicals hosts are
        // never deregistered.
        if (excludedAddresses.Contains(host.Address))
        {
            return false;
        }

        return host.NetStatus != NetworkStatus.Online;
    }
}
