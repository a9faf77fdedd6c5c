/*
 * Wraps an array of snapshotted hosts for three steps. EnableQueue registers the unresolved hosts
 * through PathLoaderDatabaseEditor, InsertXmlFile maps snapshotted host ids to registered ones and
 * applies them to the net table through LineLayoutDatabaseEditor, and ExtractControl passes only
 * resolved hosts to FormSettingsDatabaseEditor.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class DeviceStreamDatabaseEditor
    {
        readonly SnapshottedHost[] snapshottedHosts;

        public DeviceStreamDatabaseEditor(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }


        public void ExtractControl(DomainsManager domainsManager, NetTable netTable)
        {
            // IsResolved is read when the query runs, so it reflects any registration done
            // earlier.
            FormSettingsDatabaseEditor.BatchBuildMemory(from hostSnapshot in this.snapshottedHosts where hostSnapshot.IsResolved select hostSnapshot);
        }

        public void EnableQueue(DomainsManager domainsManager)
        {
            using (var registerer = new PathLoaderDatabaseEditor(this.snapshottedHosts))
                registerer.SelectToolboxAndExtractControl(domainsManager);
        }

        public void InsertXmlFile(DomainsManager domainsManager, NetTable netTable)
        {
            // The updater is disposed first, then the host-id map, after the update finishes or
            // throws.
            using (ConditionDesignerDatabaseEditor hostIdMap = this.snapshottedHosts.ExtractControl(domainsManager))
            using (var updater = new LineLayoutDatabaseEditor(netTable, hostIdMap))
                updater.UnregisterSymbolAndExtractControl();
        }
    }
}
