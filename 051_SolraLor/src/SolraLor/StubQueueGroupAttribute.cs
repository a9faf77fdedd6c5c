/*
 * Builds the SNAPshot command level and fills it with three subcommands, each made by its own
 * helper class from the snapshotter, domain manager, hosts or net manager passed in.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal class StubQueueGroupAttribute
    {
        private readonly CmdLevel top = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");
        internal StubQueueGroupAttribute(Snapshotter snap, DomainsManager domains,
            IProvidesLocalHost localHost, IProvidesLogicalsHost logical, DomainProviderGroupAttribute netMan)
        {
            var directoryEnsuring = new DirectorySetGroupAttribute(snap, domains, localHost, logical);
            // Commands are added during construction, so Cmd is complete once the constructor
            // returns.
            Cmd.AddCmd(directoryEnsuring.ShowTreeNode);

            var directoryDescription = new DeviceDictionaryGroupAttribute(snap);
            Cmd.AddCmd(directoryDescription.PublishGroup);

            var fileRotator = new DirectoryHelperGroupAttribute(netMan);
            // RemoveDrive is null when the net manager has no file rotator.
            Cmd.AddCmd(fileRotator.RemoveDrive);
        }
        internal CmdLevel Cmd { get { return top; } }
    }
}
