/*
 * Builds the SNAPshot command level. DeviceSet, DirectoryInfo and IconType, built from the shared
 * snapshotter and other services, each contribute one command.
 */
namespace PRIRORA.SolraLor
{
    using CmdInterp;
    using Domains;
    using Logicals;
    using Snapshotting;

    internal class TreeNodeAttribute
    {
        private readonly CmdLevel _cmd = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal TreeNodeAttribute(Snapshotter snapshotter, DomainsManager domainsMap, IProvidesLocalHost localSite, IProvidesLogicalsHost logicalsList, RegistryOptions options)
        {
            var server = new DeviceSet(snapshotter, domainsMap, localSite, logicalsList);
            Cmd.AddCmd(server.ClearServer);

            var pathInfo = new DirectoryInfo(snapshotter);
            Cmd.AddCmd(pathInfo.PrintEditor);

            // IconType.FormatOptions returns null when the options hold no FileRotator, and that
            // value is passed to AddCmd unchanged.
            var icon = new IconType(options);
            Cmd.AddCmd(icon.FormatOptions);
        }

        internal CmdLevel Cmd
        {
            get { return _cmd; }
        }
    }
}
