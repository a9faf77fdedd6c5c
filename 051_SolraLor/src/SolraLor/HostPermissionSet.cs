using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// This class provides a threadsafe set of permissions, that allows only one permission per target and host pair
    /// </summary>
    internal class HostPermissionSet : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Set by every successful add, remove or clear, and cleared only by ResetDataChanged, so
        /// it reports any change since the last reset.
        /// </summary>
        private bool dataChanged;
        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();
        /// <summary>
        /// Creates a new permission set object
        /// </summary>
        public HostPermissionSet() { }

        public bool DataChanged
        {
            get { return dataChanged; }
            internal set { dataChanged = value; }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Attempts to add a new permission to the set of permissions.
        /// </summary>
        /// <param name="permission">The new permission to add</param>
        /// <returns>Whether or not the new permission was successfully added to the set.  Will fail if a permission
        ///  targeting the same host and address already exists in the set.</returns>
        public bool TryAdd(Permission permission)
        {
            // The duplicate check and the add run under one write lock, so two concurrent TryAdd
            // calls cannot both pass the check and add matching pairs.
            permissionsLock.EnterWriteLock();
            // A deep clone is stored, so later changes to the caller's object do not alter the
            // set. An equal element already in the set also makes this return false.
            try
            {
                // Ensure that there aren't any existing permissions with applying/target pairs matching the one being added!
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() || !permissions.Add((Permission) permission.DeepClone()))
                    return false;

                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Attempts to remove a permission from the set of permissions.
        /// </summary>
        /// <param name="permission">The permission to remove from the set</param>
        /// <returns>Whether or not the provided permission could be removed from the set.  Will fail if the permission
        ///  does not exist in the set.</returns>
        public bool TryRemove(Permission permission)
        {
            // Removal uses the set's equality, so the argument only needs to equal a stored clone,
            // not be the same instance.
            permissionsLock.EnterWriteLock();
            try
            {
                if (!permissions.Remove(permission))
                    return false;

                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Attempts to clear the set of permissions of all entries.
        /// </summary>
        /// <returns>Whether or not the permission set could be cleared.  Will fail if the set is already empty.</returns>
        public bool TryClear()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // An empty set returns false and leaves DataChanged unchanged.
                if (permissions.Count == 0)
                    return false;

                permissions.Clear();
                DataChanged = true;

                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Entries are ordered by AppliesTo, each on its own tab-indented line, with a trailing
        /// newline. An empty set yields just the newline.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (Permission permission in this.OrderBy(z => z.AppliesTo))
            {
                builder.Append("\n\t");
                builder.Append(permission);
            }
            builder.AppendLine();

            return builder.ToString();
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through the collection
        /// </summary>
        /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1"/>
        ///  that can be used to iterate through the collection.</returns>
        public IEnumerator<Permission> GetEnumerator()
        {
            // The set is copied to an array under the read lock, so callers enumerate a fixed
            // snapshot after the lock is released. Later adds or removes neither show up in it nor
            // break it.
            using (permissionsLock.Read())
            {
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
