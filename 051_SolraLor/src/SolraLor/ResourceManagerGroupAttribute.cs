/*
 * Chooses which addresses to deregister when snapshot data is cleared. It takes every known host
 * that is not Online and is not one of the two own addresses captured at construction. It adds the
 * address of every logical sub-host domain.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SolraLor {

   [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.")]
   internal sealed class ResourceManagerGroupAttribute {

      private readonly HashSet<Address> ownAddresses;

      internal ResourceManagerGroupAttribute() {
         // Captured once, so later changes to the local ID or the logicals host are not seen.
         ownAddresses =
            new HashSet<Address>(new[] {
               new Address(PRIRORA.SolraLor.CoreComponentsImporter.NetTableProvider.NetTable.LocalId),
               PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address
            });
      }

      /// <summary>
      /// A new set is built on each read, and duplicates between the two sources collapse. Sub-host
      /// addresses are taken without the own-address or status checks.
      /// </summary>
      public HashSet<Address> ClearServer => new HashSet<Address>(EnumerateAddressesToClear());

      private IEnumerable<Address> EnumerateAddressesToClear() {
         var query =
            PRIRORA.SolraLor.CoreComponentsImporter.HostsManager.AllHosts.Where(IsClearableHost).Select(host => host.Address);
         foreach (var address in query)  {
            yield return address;
         }

         foreach (var subDom in PRIRORA.SolraLor.Logicals.LogicalDomainsProviders.Instance.SubHostDomainsProvider.UpdateEditor) {
            yield return subDom.Address;
         }
      }

      private bool IsClearableHost(Host host) {
         //do not include our own host!
         if (ownAddresses.Contains(host.Address)) {
            return false;
         }

         return host.NetStatus != NetworkStatus.Online;
      }
   }
}
