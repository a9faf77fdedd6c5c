/*
 * Holds one array of snapshotted hosts and runs three steps over it: passing the resolved hosts to
 * GroupCollection, registering the unresolved ones through MemoryManager, and building a host-ID
 * map for ComponentInfo.
 */
namespace SolraLor;

using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

internal sealed class Control
{
    private readonly SnapshottedHost[] snapshottedHosts;

    public Control(SnapshottedHost[] snapshottedHosts) => this.snapshottedHosts = snapshottedHosts;

    public void ProcessContext(DomainsManager domainsManager, NetTable _)
    {
        GroupCollection.FreeAssembly(this.snapshottedHosts.Where(static snapshottedHost => snapshottedHost.IsResolved));
    }

    public void ReplaceMemory(DomainsManager domainsManager)
    {
        using MemoryManager memoryManager = new(this.snapshottedHosts);
        // MemoryManager keeps only hosts not yet resolved, so already resolved hosts are left
        // alone here.
        memoryManager.JoinPartition(domainsManager);
    }

    public void ExtractAssembly(DomainsManager domainsManagerBeforeClear, NetTable netTableBeforeClear)
    {
        using PartitionStream partitionStream = DriveLayout.ProcessContext(snapshottedHosts, domainsManagerBeforeClear);
        using ComponentInfo componentExtractor = new(netTableBeforeClear, partitionStream);
        // PartitionStream maps each resolved host's snapshotted ID to its registered ID; both
        // using declarations dispose when the method returns.
        componentExtractor.ClonePartition();
    }
}
