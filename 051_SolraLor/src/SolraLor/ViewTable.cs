namespace SolraLor {
   using System;

   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Connections;
   using PRIRORA.SolraLor.Domains;
   using PRIRORA.SolraLor.Hosts;
   using PRIRORA.SolraLor.Permissions;

   /// <summary>
   /// A component of an SolraLorManager used as a layer to see an SolraLorManager
   /// </summary>
   internal abstract class ViewTable : IManagesNetwork, ISnapshotable<Snapshot>, IHasMutableData {
      /// <summary>
      /// protected constructor
      /// </summary>
      protected ViewTable() {
      }

      /// <summary>
      /// Gets the SolraLorManager's name
      /// </summary>
      public string LocalName {
         get {
            // Reading LocalName always throws, so code that displays the manager name needs a
            // derived view that does not rely on this.
            throw new NotSupportedException();
         }
      }

      /// <summary>
      /// Gets the HostID
      /// </summary>
      public abstract HostID LocalID {
         get;
      }

      /// <summary>
      /// Gets the Domains
      /// </summary>
      public abstract IManagesDomains Domains {
         get;
      }

      /// <summary>
      /// Gets the Connections
      /// </summary>
      public abstract IManagesConnections Connections {
         get;
      }

      /// <summary>
      /// Gets the Hosts
      /// </summary>
      public abstract IManagesHosts Hosts {
         get;
      }

      /// <summary>
      /// Gets the Permissions
      /// </summary>
      IManagesPermissions IManagesNetwork.Permissions {
         get {
            // Explicit interface member, so it is reachable only through IManagesNetwork, and it
            // always throws when read that way.
            throw new NotSupportedException();
         }
      }

      /// <summary>
      /// Gets whether data has changed since we last save
      /// </summary>
      public abstract bool DataChanged { get; set; }

      /// <summary>
      /// Resets whether data changed since we last save
      /// </summary>
      public abstract void ResetDataChanged();

      /// <summary>
      /// Gets the current snapshot of the system
      /// </summary>
      public abstract Snapshot CurrentSnapshot { get; }

      /// <summary>
      /// Loads a snapshot
      /// </summary>
      /// <param name="snapshot">The snapshot to load</param>
      /// <returns>True if we succeeded / false otherwise</returns>
      public abstract bool LoadSnapshot(Snapshot snapshot);

      /// <summary>
      /// Clears the snapshot back to default
      /// </summary>
      public abstract void ClearSnapshotableData();
   }
}
