/*
 * Applies one array of snapshotted hosts in three separate steps: resolved hosts go to the
 * solution generator, unresolved ones are cloned and registered, and the resolved-host ID map
 * feeds the net table update.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Applies a set of snapshotted hosts to the registered domains and the net table.
    /// </summary>
    internal sealed class MenuItemTable
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public MenuItemTable(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        public void ProcessTextFile(DomainsManager domainsManager, NetTable netTable)
        {
            // Only hosts already resolved to a registered host are passed on.
            EditorAttribute.GenerateSolution(
                snapshottedHosts.Where(host => host.IsResolved));
        }

        public void BatchBuildPackage(DomainsManager domainsManager)
        {
            // register the hosts that have not been resolved
            using (TemplateType registerer = new TemplateType(snapshottedHosts))
            {
                // TemplateType picks the unresolved hosts itself, so the whole array is handed
                // over; the using block disposes it right after registering.
                registerer.ClonePciture(domainsManager);
            }
        }

        public void ChangeOptions(DomainsManager domainsManager, NetTable netTable)
        {
            using (ActivitySet settings =
                snapshottedHosts.ProcessTextFile(domainsManager))
            {
                // The converter is disposed before the ActivitySet it reads, because it is nested
                // inside that using block.
                using (TextFileConverter factory =
                    new TextFileConverter(netTable, settings))
                    factory.AddPlugin();
            }
        }
    }
}
