/*
 * Turns an array of snapshotted hosts into the steps of an import. Resolved hosts are handed to a
 * host target. Unresolved hosts are cloned and registered. A map from each resolved host's
 * snapshotted ID to its registered ID drives the subdomain step. The static extensions build the
 * clone map and the ID map, and the class methods wrap each step in a disposable helper that is
 * released when the step ends.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SolraLor {
   internal static class IconQueueGroupAttribute {

      public static Dictionary<SnapshottedHost, Host>
      CloseActivator(this IEnumerable<SnapshottedHost> snapshottedHosts) {
         // Hosts without a Host are skipped; a snapshotted host listed twice makes ToDictionary
         // throw.
         return
            snapshottedHosts.Where(host => host.Host != null)
                     .ToDictionary(
                        host => host,
                        host => host.BuildCloneOfHost());
      }

      public static PaneAttributeGroupAttribute ClearServer(
         this IEnumerable<SnapshottedHost> snapshottedHosts,
         DomainsManager domainsManager) {
         var query = snapshottedHosts.Where(host => host.IsResolved);

         // Keys are the snapshotted host IDs, so two resolved hosts sharing one ID throw
         // ArgumentException.
         return new PaneAttributeGroupAttribute(
            query.ToDictionary(
               host => host.Host.Address.HostID,
               host => host.RegisteredHostId),
            domainsManager);
      }
   }

   [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.")]
   internal sealed class AspectConverterGroupAttribute {

      private readonly SnapshottedHost[] snapshottedHosts;

      public AspectConverterGroupAttribute(SnapshottedHost[] snapshottedHosts) {
         this.snapshottedHosts = snapshottedHosts;
      }

      public void ClearServer(
         EmulatorTreeGroupAttribute hostTarget,
         DomainsManager domainsManager,
         NetTable netTable) {
         hostTarget.PublishGroup(
            snapshottedHosts.Where(host => host.IsResolved));
      }

      public void AttachConnection(DomainsManager domainsManager) {
         using (var snapshottedUnresolvedHosts = new WindowSettingsGroupAttribute(snapshottedHosts)) {
            snapshottedUnresolvedHosts.ProcessTextFileAndClearServer(domainsManager);
         }
      }

      public void DeployControl(DomainsManager domainsManager, NetTable netTable) {
         // The ID map is built before the subdomain helper that reads it, and the using blocks
         // dispose them in reverse order.
         using (var hostIdMap = snapshottedHosts.ClearServer(domainsManager))
         using (var subdomains = new SelectionQueueGroupAttribute(netTable, hostIdMap)) {
            subdomains.ListMenuAndClearServer();
         }
      }
   }
}
