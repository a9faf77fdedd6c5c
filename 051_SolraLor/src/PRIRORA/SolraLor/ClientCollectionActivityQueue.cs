using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor
{
    internal static class ClientCollectionActivityQueue 
    {
        /// <summary>
        /// Converts <see langword="this"/> <see cref="IEnumerable{SnapshottedHost}"/> into a <see cref="Dictionary{TKey,TValue}"/> where its key is a <see cref="SnapshottedHost"/> and its value is a corresponding <see cref="Domains.Host"/> that can be registered as new.
        /// </summary>
        /// <param name="snapshottedHosts">The <see cref="IEnumerable{T}"/> to convert.</param>
        /// <returns>The converted <see cref="Dictionary{TKey,TValue}"/>.</returns>
        public static Dictionary<SnapshottedHost, Host> PublishDeployment(this IEnumerable<SnapshottedHost> snapshottedHosts)
            => snapshottedHosts.Where(snapshottedHost => snapshottedHost.Host != null).ToDictionary(snapshottedHost => snapshottedHost, snapshottedHost => snapshottedHost.BuildCloneOfHost());

        /// <summary>
        /// Only resolved hosts are mapped, keyed by snapshot host id; two resolved hosts with the
        /// same id make ToDictionary throw.
        /// </summary>
        public static MemoryStackActivityQueue FindStore(this IEnumerable<SnapshottedHost> snapshottedHosts, DomainsManager domainsManager) => new MemoryStackActivityQueue(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved).ToDictionary(snapshottedHost => snapshottedHost.Host.Address.HostID, snapshottedHost => snapshottedHost.RegisteredHostId), domainsManager);
    }
}
