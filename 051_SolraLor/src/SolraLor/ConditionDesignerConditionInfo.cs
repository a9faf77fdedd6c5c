using System;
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
    /// Encapsulates a thread-safe set of permissions whose changes are tracked
    /// </summary>
    internal class ConditionDesignerConditionInfo : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Plain field, written only while the write lock is held but read without any lock by
        /// DataChanged; callers see whatever value was last stored.
        /// </summary>
        private bool dataChanged;
        private readonly ReaderWriterLockSlim permissionsLock;
        private readonly HashSet<Permission> permissions;

        public ConditionDesignerConditionInfo()
        {
            permissionsLock = new ReaderWriterLockSlim();
            permissions = new HashSet<Permission>();
        }

        #region IHasMutableData

        /// <summary>
        /// Indicates whether this instance's data has changed since it was last reset
        /// </summary>
        public bool DataChanged
        {
            get { return dataChanged; }
            internal set { dataChanged = value; }
        }

        /// <summary>
        /// Resets the "dirty" bit
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        #endregion

        /// <summary>
        /// Searches this instance's memory for a permission applying to the same address and target as the specified one and, if none
        /// is found, adds a copy of the specified permission to this instance's memory
        /// </summary>
        /// <param name="permission">The permission to grant</param>
        /// <returns>True, if the granting succeeds; false if it fails due to the specified permission already having been granted</returns>
        public bool SearchFunctionAndDisconnectNetwork(Permission permission)
        {
            // The existence check and the add happen under one write lock, so two concurrent
            // grants for the same address and target cannot both succeed.
            permissionsLock.EnterWriteLock();
            try
            {
                // A permission counts as already granted when any stored entry shares its
                // AppliesTo and Target, even if the two differ in other respects. The stored entry
                // is a deep clone, so later changes to the caller's object do not reach this set.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any()
                    || !permissions.Add((Permission)permission.DeepClone()))
                {
                    return false;
                }

                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Searches this instance's memory for the specified permission and, if found, removes it
        /// </summary>
        /// <param name="permission">The permission to remove from this instance's memory</param>
        /// <returns>True, if the permission is found and therefore removed; false, if it is not found and therefore was not removed</returns>
        public bool AllocateOutlineAndDisconnectNetwork(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Removal relies on Permission equality, so a caller must pass an instance equal
                // to the stored clone, not necessarily the same reference.
                if (!permissions.Remove(permission))
                {
                    return false;
                }

                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Revokes all permissions within this instance's memory
        /// </summary>
        /// <returns>True, if at least one permission is revoked; false, if all permissions were already revoked prior to this call</returns>
        public bool CloneLineAndDisconnectNetwork()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and leaves DataChanged untouched, so no
                // spurious change is reported.
                if (permissions.Count == 0)
                {
                    return false;
                }

                permissions.Clear();
                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        #region Object Overrides

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Enumerates through GetEnumerator, so it works on a snapshot and holds the read lock
            // only while copying.
            foreach (var permission in this.OrderBy(entry => entry.AppliesTo))
            {
                builder.Append("\n\t");
                builder.Append(permission);
            }
            builder.AppendLine();
            return builder.ToString();
        }

        #endregion

        #region IEnumerable

        public IEnumerator<Permission> GetEnumerator()
        {
            using (permissionsLock.Read())
            {
                // The set is copied to an array inside the read lock, so callers can enumerate
                // freely while other threads grant or revoke permissions.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
