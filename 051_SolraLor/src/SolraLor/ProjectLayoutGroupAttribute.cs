/*
 * Registers copies of a snapshotted host's subdomains under the host it was resolved to. The
 * constructor rejects unresolved hosts. GenerateComponentAndClearServer deep-clones the subdomains
 * and attaches each clone to the registered host. It then registers only the clones whose address
 * the domains manager does not yet know.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor {

   /// <summary>
   /// Resolves and injects a SnapshottedHost's SubDomains.
   /// </summary>
   internal sealed class ProjectLayoutGroupAttribute : DisposableObject {

      private Host registeredHost;

      private SnapshottedHost sourceHost;

      private DomainsManager manager;
      public ProjectLayoutGroupAttribute(
         SnapshottedHost snapshottedHost,
         DomainsManager domainsManager) {
         registeredHost = snapshottedHost.RegisteredHost;
         if (registeredHost == null) {
            throw new ArgumentException(
               "Snapshotted host has not been resolved to a registered Host",
               "snapshottedHost");
         }

         sourceHost = snapshottedHost;
         manager = domainsManager;
      }

      private IEnumerable<SubHost> SnapshottedSubHosts {
         get {
            // Cast throws InvalidCastException if any subdomain is not a SubHost.
            return sourceHost.Host.SubDomains.Cast<SubHost>();
         }
      }

      public void GenerateComponentAndClearServer() {
         manager.Register(GetSubDomainsToRegister());
      }

      private Domain[] GetSubDomainsToRegister() {
         var subdoms = SnapshottedSubHosts.DeepClones().ToArray();
         // Clones are attached before the filter runs, so the manager lookup uses each clone's
         // address as it stands after attaching.
         AttachToRegisteredHost(subdoms);
         return subdoms.Where(IsNotRegistered).ToArray();
      }

      private void AttachToRegisteredHost(SubHost[] subHosts) {
         foreach (var subHost in subHosts) {
            subHost.ClearToolbarAndClearServer(registeredHost);
         }
      }

      protected override void Dispose(bool canDisposeManagedResources) {
         try {
            if (canDisposeManagedResources) {
               // Once these references are cleared, any later call fails with a
               // NullReferenceException.
               registeredHost = null;
               sourceHost = null;
               manager = null;
            }
         }
         finally {
            base.Dispose(canDisposeManagedResources);
         }
      }

      private bool IsNotRegistered(SubHost subHost) {
         return manager.GetDomain(subHost.Address) == null;
      }
   }
}
