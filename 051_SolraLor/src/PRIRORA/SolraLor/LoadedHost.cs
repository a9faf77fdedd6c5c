namespace PRIRORA.SolraLor {
   using System.Collections.Generic;
   using System.Linq;

   using PRIRORA.SolraLor.Domains;
   using PRIRORA.SolraLor.Permissions;

   /// <summary>
   /// A host that is loaded
   /// </summary>
   public class LoadedHost {
      private Host host;
      private DeviceID registeredDeviceID;
      private bool isNewAlias;

      public LoadedHost() {
      }

      /// <summary>
      /// Gets or sets the host
      /// </summary>
      public Host Host {
         get {
            return this.host;
         }

         set {
            this.host = value;
         }
      }

      /// <summary>
      /// Gets or sets the associated device ID
      /// </summary>
      public DeviceID RegisteredDeviceID {
         get {
            return this.registeredDeviceID;
         }

         set {
            this.registeredDeviceID = value;
         }
      }

      /// <summary>
      /// Gets or sets whether this host is a new alias
      /// </summary>
      public bool IsNewAlias {
         get {
            return this.isNewAlias;
         }

         internal set {
            this.isNewAlias = value;
         }
      }

      /// <summary>
      /// Gets whether or not this host is resolved to a device
      /// </summary>
      public bool IsResolved {
         get {
            // A host counts as resolved only when its DeviceID differs from the default value, so
            // a real device whose ID equals the default reads as unresolved.
            return this.RegisteredDeviceID != default(DeviceID);
         }
      }
   }

   /// <summary>
   /// Extension methods for IEnumerable LoadedHost
   /// </summary>
   public static class LoadedHostExtensions {
      /// <summary>
      /// Finds the Registered DeviceID among the LoadedHost sequence
      /// </summary>
      /// <param name="loadedHosts">The LoadedHost sequence</param>
      /// <param name="hostId">The HostID to find</param>
      /// <returns>The registered DeviceID</returns>
      public static DeviceID FindDeviceId(this IEnumerable<LoadedHost> loadedHosts, HostID hostId) {
         // Single throws when no host or more than one host matches, and a host with a null Host
         // or Address throws on access; callers must ensure exactly one entry per HostID.
         return loadedHosts
            .Single(loadedHost => loadedHost.Host.Address.HostID.Equals(hostId))
            .RegisteredDeviceID;
      }

      /// <summary>
      /// Finds the Registered DeviceID among the LoadedHost sequence
      /// </summary>
      /// <param name="loadedHosts">The LoadedHost sequence</param>
      /// <param name="address">The Address to find</param>
      /// <returns>The registered DeviceID</returns>
      public static DeviceID FindDeviceId(this IEnumerable<LoadedHost> loadedHosts, Address address) {
         // Same rule as above, matched on the full Address: exactly one entry must match or Single
         // throws.
         return loadedHosts
            .Single(loadedHost => loadedHost.Host.Address.Equals(address))
            .RegisteredDeviceID;
      }
   }
}
