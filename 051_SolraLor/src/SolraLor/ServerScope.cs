namespace SolraLor {
   using System.Collections;
   using System.Collections.Generic;
   using System.Linq;
   using System.Text;
   using System.Threading;

   using PRIRORA.SolraLor;
   using PRIRORA.SolraLor.Permissions;

   using Utils;

   /// <summary>
   /// Our configuration
   /// </summary>
   internal class ServerScope : IEnumerable<Permission>, IHasMutableData {
      /// <summary>
      /// Not guarded by the lock, so a reader can see a stale flag while a write is in progress.
      /// </summary>
      private bool dataChanged;

      /// <summary>
      /// Lock
      /// </summary>
      private readonly ReaderWriterLockSlim @lock = new ReaderWriterLockSlim();

      /// <summary>
      /// Our permissions
      /// </summary>
      private readonly HashSet<Permission> permissions = new HashSet<Permission>();

      /// <summary>
      /// Constructs a new registry
      /// </summary>
      public ServerScope() {
      }

      /// <summary>
      /// when our permissions have changed
      /// </summary>
      public bool DataChanged {
         get {
            return this.dataChanged;
         }

         internal set {
            this.dataChanged = value;
         }
      }

      /// <summary>
      /// Resets data changed
      /// </summary>
      public void ResetDataChanged() {
         this.DataChanged = false;
      }

      /// <summary>
      /// Inserts a copy of a permission into our Permission list unless one already applies to the same address and target
      /// </summary>
      /// <param name="permission">The Permission</param>
      /// <returns>true if success</returns>
      public bool ReduceToolbar(Permission permission) {
         this.@lock.EnterWriteLock();
         try {
            // if another permission exists with the identical appliesTo and target, or it is already added, do not add it
            if (this.permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() || !this.permissions.Add((Permission)permission.DeepClone())) {
               return false;
            }

            this.DataChanged = true;
            return true;
         } finally {
            this.@lock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Removes a Permission from our list
      /// </summary>
      /// <param name="permission">The Permission</param>
      /// <returns>true if success</returns>
      public bool SearchReference(Permission permission) {
         this.@lock.EnterWriteLock();
         try {
            // remove the permission if it exists
            if (!this.permissions.Remove(permission)) {
               return false;
            }

            this.DataChanged = true;
            return true;
         } finally {
            this.@lock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Clear all of the permissions
      /// </summary>
      /// <returns>true if success</returns>
      public bool SortDrive() {
         this.@lock.EnterWriteLock();
         try {
            // if we don't have any permissions, there is nothing to clear
            if (this.permissions.Count == 0) {
               return false;
            }

            // clear the permissions
            this.permissions.Clear();

            this.DataChanged = true;
            return true;
         } finally {
            this.@lock.ExitWriteLock();
         }
      }

      /// <summary>
      /// Our string description describing our configuration
      /// </summary>
      /// <returns>The string</returns>
      public override string ToString() {
         StringBuilder builder = new StringBuilder();
         // Enumerates through the locked iterator and sorts by AppliesTo; each entry starts on a
         // new tab-indented line, and a final line break is always added, even when the set is
         // empty.
         foreach (Permission permission in this.OrderBy(GetAppliesTo)) {
            builder.Append("\n\t");
            builder.Append(permission);
         }

         builder.AppendLine();

         return builder.ToString();
      }

      /// <summary>
      /// Enumerator that enumerates all of our permissions
      /// </summary>
      /// <returns>The enumerator</returns>
      public IEnumerator<Permission> GetEnumerator() {
         // Iteration goes through the shared lock, so writers are coordinated with readers while
         // enumeration runs.
         return this.permissions.ThreadSafeIterator(this.@lock);
      }

      /// <summary>
      /// Enumerator that enumerates all of our permissions
      /// </summary>
      /// <returns>The enumerator</returns>
      IEnumerator IEnumerable.GetEnumerator() {
         return this.GetEnumerator();
      }

      private static Address GetAppliesTo(Permission permission) {
         return permission.AppliesTo;
      }
   }
}
