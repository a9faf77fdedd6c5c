namespace SolraLor {
   using System;

   using PRIRORA.SolraLor;

   /// <summary>
   /// A component to configure what HostIDs are allocated to what DeviceIDs
   /// </summary>
   internal abstract class OutlineSettings : PRIRORA.SolraLor.Hosts.IManagesHosts {
      /// <summary>
      /// Fires when a HostID to be Allocated
      /// </summary>
      public abstract event EventHandler<PRIRORA.SolraLor.Hosts.HostIdAllocationEventArgs> HostIDToBeAllocated;

      /// <summary>
      /// Fires when a HostID is deallocated
      /// </summary>
      public abstract event EventHandler<PRIRORA.SolraLor.Hosts.HostIdAllocationEventArgs> HostIDDeallocated;

      /// <summary>
      /// protected constructor
      /// </summary>
      protected OutlineSettings() {
      }

      /// <summary>
      /// Gets all of the Hosts that have been found in the configuration
      /// </summary>
      public PRIRORA.SolraLor.Domains.Host[] AllHosts {
         // Any read of AllHosts throws, so callers that list hosts through IManagesHosts must not
         // reach this base getter.
         get {
            throw new NotSupportedException();
         }
      }

      /// <summary>
      /// Gets the HostID associated with a given DeviceID
      /// </summary>
      /// <param name="deviceId">The DeviceID to look up</param>
      /// <returns>The default HostID</returns>
      public PRIRORA.SolraLor.HostID GetHostId(DeviceID deviceId) {
         // Every DeviceID maps to HostID.Default, so no lookup depends on the configuration and
         // unknown devices never fail.
         return HostID.Default;
      }
   }
}
