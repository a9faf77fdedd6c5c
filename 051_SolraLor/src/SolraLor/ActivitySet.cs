namespace SolraLor
{
   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.UtilsLib;
   using System.Collections.Generic;

   /// <summary>
   /// Associates the local and remote host identifiers to facilitate
   /// adapting between an own local host domain and a specified remote
   /// domain (outwards coercion) and vice-versa (inwards coercion).
   /// </summary>
   internal sealed class ActivitySet : DisposableObject
   {
      public ActivitySet(Dictionary<HostID, HostID> rootVersion, DomainsManager rootKeywords)
      {
         mHostMap = rootVersion;
         mDomainsManager = rootKeywords;
      }

      /// <summary>
      /// Superimposes the host identifier on the address.
      /// </summary>
      /// <param name="rootVersion">The root address.</param>
      /// <param name="rootKeywords">The root host identifier.</param>
      /// <returns></returns>
      private static Address GenerateTextFile(Address rootVersion, HostID rootKeywords)
      {
         return new Address(rootKeywords)
                .SuperimposeOn(rootVersion);
      }

      public Domain SplitPath(Address rootVersion, out bool rootKeywords)
      {
         rootKeywords = false;
         // Only hosts listed in the map can be coerced; any other host gives null with the flag
         // left false.
         if (!mHostMap.TryGetValue(rootVersion.HostID, out HostID addrHost))
            return null;

         // A host mapped to itself is local, so the address is looked up as given and the flag
         // reports that case.
         if (addrHost == rootVersion.HostID)
         {
            rootKeywords = true;
            return mDomainsManager.GetDomain(rootVersion);
         }

         // For a remote host, the mapped host identifier is laid over the address before lookup,
         // so only the host part changes.
         return mDomainsManager.GetDomain(GenerateTextFile(rootVersion, addrHost));
      }

      protected override void Dispose(bool canDisposeManagedResources)
      {
         try
         {
            if (canDisposeManagedResources)
            {
               // The map is cleared in place; it is the same dictionary the constructor was given,
               // so whoever supplied it sees it emptied.
               mHostMap.Clear();
               mDomainsManager = null;
            }
         }
         finally
         {
            // Placed in finally so the base disposal runs even if clearing the fields throws.
            base.Dispose(canDisposeManagedResources);
         }
      }

      private Dictionary<HostID, HostID> mHostMap;
      private DomainsManager mDomainsManager;
   }
}
