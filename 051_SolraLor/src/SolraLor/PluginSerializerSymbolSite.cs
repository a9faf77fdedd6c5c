/*
 * Builds the snapshot command level and registers four child commands on it, each produced by a
 * separate site class that receives the dependencies it needs. The level is created by its field
 * initializer, so it already exists when the constructor adds commands through the Cmd property.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.SolraLorSimFramesFile;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Creates the snapshot command level.
    /// </summary>
    internal class PluginSerializerSymbolSite
    {
        /// <summary>
        /// The snapshot command level.
        /// </summary>
        private readonly CmdLevel snapshotLevel = new CmdLevel("SNAPshot", "Interact with I/O Net snapshots.");

        internal PluginSerializerSymbolSite(
            Snapshotter snapshotter,
            DomainsManager domainsManager,
            IProvidesLocalHost localHostProvider,
            IProvidesLogicalsHost logicalsHostProvider,
            RegistryLoaderSymbolSite registryLoader)
        {
            LineFactorySymbolSite lineFactorySymbolSite = new LineFactorySymbolSite(snapshotter, domainsManager, localHostProvider, logicalsHostProvider);
            Cmd.AddCmd(lineFactorySymbolSite.DisposeFunction);

            DomainTokenSymbolSite domainTokenSymbolSite = new DomainTokenSymbolSite(snapshotter);
            Cmd.AddCmd(domainTokenSymbolSite.RebuildPath);

            PaneOptionsSymbolSite paneOptionsSymbolSite = new PaneOptionsSymbolSite(registryLoader);
            // The registry loader is passed whole, and the site takes its file rotator from it.
            Cmd.AddCmd(paneOptionsSymbolSite.ConnectNode);

            BitmapStreamSymbolSite bitmapStreamSymbolSite = new BitmapStreamSymbolSite();
            Cmd.AddCmd(bitmapStreamSymbolSite.TogglePlugin);
            
        }
        /// <summary>
        /// Returns the same level instance every time, so callers get the level that the
        /// constructor populated.
        /// </summary>
        internal CmdLevel Cmd
        {
            get { return snapshotLevel; }
        }
    }
}
