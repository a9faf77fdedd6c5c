/*
 * Keeps a set of permissions guarded by a reader-writer lock, together with a change flag. Add,
 * remove and clear take the write lock and set DataChanged only when the set actually changes.
 * Enumeration copies the set under the read lock and iterates over the copy. The flag stays set
 * until ResetDataChanged or the internal setter clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal class PermissionList : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Set by each successful mutation and read without taking the lock.
        /// </summary>
        private bool dataChanged;

        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public PermissionList()
        {
        }

        public bool DataChanged
        {
            get => dataChanged;

            internal set => dataChanged = value;
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>Adds a new permission to the list if appropriate.</summary>
        /// <param name="permission">The new permission.</param>
        /// <returns>True if the permission was added.</returns>
        public bool AddPermission(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // A permission is refused if any stored one already has the same AppliesTo and
                // targets the same domain, so each such pair holds at most one permission.
                // Otherwise the result of DeepClone is stored rather than the argument, and a
                // false return from Add also refuses it.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() || !permissions.Add((Permission)permission.DeepClone()))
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

        /// <summary>Removes a permission from the list if appropriate.</summary>
        /// <param name="permission">The permission to remove.</param>
        /// <returns>True if the permission was removed.</returns>
        public bool RemovePermission(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // Removal uses the set's equality for Permission, so the argument only needs to
                // equal a stored item, not be the same instance.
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

        /// <summary>Removes all permissions from the list if there are any.</summary>
        /// <returns>True if any permissions were removed.</returns>
        public bool ClearPermissions()
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // An already empty list returns false and leaves DataChanged untouched.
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

        public override string ToString()
        {
            var builder = new StringBuilder();

            // Enumerating this goes through GetEnumerator, so the sort works on a snapshot. Each
            // permission goes on its own tab-indented line in AppliesTo order, and an empty list
            // gives just a line terminator.
            foreach (var permission in this.OrderBy(item => item.AppliesTo))
            {
                builder.Append("\n\t");

                builder.Append(permission);
            }

            builder.AppendLine();

            return builder.ToString();
        }

        public IEnumerator<Permission> GetEnumerator()
        {
            using (permissionsLock.Read())
            {
                // ToArray copies the set while the read lock is held. The lock is released on
                // return, and later changes do not affect an enumeration already in progress.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Delegate to typesafe version.
            return GetEnumerator();
        }
    }
}
