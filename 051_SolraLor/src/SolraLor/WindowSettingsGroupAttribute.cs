/*
 * Registers the unresolved hosts of a snapshot. The constructor keeps only hosts that are not yet
 * resolved. ProcessTextFileAndClearServer clones those that carry a Host and registers the clones
 * with the domains manager. It then ties each clone that registered back to its snapshotted host
 * and marks its network status Unknown.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SolraLor {

   /// <summary>
   /// Whilst importing, this class holds onto unresolved hosts and registers
   /// to a DomainsManager when asked to.
   /// This class is disposable, since we store Host references for unresolved hosts.
   /// </summary>
   internal sealed class WindowSettingsGroupAttribute : DisposableObject {

      private SnapshottedHost[] unresolvedHosts;

      public WindowSettingsGroupAttribute(SnapshottedHost[] snapshottedHosts) {
         unresolvedHosts = snapshottedHosts.Where(host => !host.IsResolved).ToArray();
      }

      /// <summary>
      /// Shared by all instances; the messages below go to the trace source taken from NetManager.
      /// </summary>
      internal static readonly TraceSource managerCache = NetManager.handlerCount;

      public void ProcessTextFileAndClearServer(DomainsManager domainsManager) {
         var snapshottedHostsToRegister = IconQueueGroupAttribute.CloseActivator(unresolvedHosts);
         managerCache.TraceEvent(
            TraceEventType.Information,
            0,
            "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
            snapshottedHostsToRegister.Count);

         // Register returns the domains it could not register; those are skipped below, as is any
         // null clone.
         var failedDomains =
            new HashSet<Domain>(
               domainsManager.Register(snapshottedHostsToRegister.Values.ToArray()));
         if (failedDomains.Count > 0) {
            managerCache.TraceEvent(
               TraceEventType.Warning,
               0,
               "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
               failedDomains.Count);
         }

         var query =
            snapshottedHostsToRegister.Where(
               pair => (pair.Value != null) && (!failedDomains.Contains(pair.Value)));
         foreach (var pair in query) {
            RestoreHost(pair.Key, pair.Value);
         }
      }

      private static void RestoreHost(SnapshottedHost snapshottedHost, Host host) {
         snapshottedHost.PublishGroup(host);
         // Status is reset to Unknown after linking, whatever status the clone carried.
         host.NetStatus = NetworkStatus.Unknown;
      }

      protected override void Dispose(bool canDisposeManagedResources) {
         try {
            if (canDisposeManagedResources) {
               // After Dispose the array is null, so a later ProcessTextFileAndClearServer call
               // throws from Where.
               unresolvedHosts = null;
            }
         }
         finally {
            base.Dispose(canDisposeManagedResources);
         }
      }
   }
}
