/*
 * Removes leftover snapshot data. It deregisters every address the address helper picks from the
 * domains manager: offline foreign hosts and logical sub-host domains. Then it calls
 * ResolvePartition on the global tags registry.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SolraLor {

   [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.")]
   internal sealed class OutlineTreeGroupAttribute {

      private readonly ResourceManagerGroupAttribute domainInfo;

      internal OutlineTreeGroupAttribute() {
         domainInfo = new ResourceManagerGroupAttribute();
      }

      public void ClearServer() {
         ((System.Diagnostics.TraceSource)Snapshotter.Trace).TraceEvent(
            System.Diagnostics.TraceEventType.Information,
            0,
            "Clearing snapshotted SolraLor data.");
         // Each read of ClearServer builds a new set, so it reflects the hosts present at this
         // call.
         PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager.Deregister(domainInfo.ClearServer.ToArray());
         PRIRORA.SolraLor.CoreComponentsImporter.GlobalTagsRegistry.ResolvePartition();
      }
   }
}
