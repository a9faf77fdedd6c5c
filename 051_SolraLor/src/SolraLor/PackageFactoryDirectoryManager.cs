/*
 * Keeps a lock-guarded set of permissions and refuses a new permission when one already matches
 * its AppliesTo and Target. Every mutation runs under the write lock and sets DataChanged only
 * when the set actually changed. Enumeration hands out a snapshot, so readers never hold the lock
 * while iterating.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace SolraLor
{
    internal class PackageFactoryDirectoryManager : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// This flag is set by successful mutations and cleared only through ResetDataChanged or
        /// the internal setter. The lock does not guard it.
        /// </summary>
        private bool dataChanged;
        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public PackageFactoryDirectoryManager()
        {

        }
        public bool DataChanged
        {
            get
            {
                return dataChanged;
            }
            internal set
            {
                dataChanged = value;
            }
        }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        public bool FindPaneAndReplaceDomain(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // A match on AppliesTo and Target rejects the call before Add runs. Otherwise the
                // set stores the DeepClone result rather than the caller's instance, and Add
                // returning false also rejects the call.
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

        public bool EditSymbolAndReplaceDomain(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Remove matches by the set's default equality for Permission, so false means
                // nothing equal was stored and DataChanged is left alone.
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

        public bool FindPluginAndReplaceDomain()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an already empty set returns false and does not flag a change.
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
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var permission in this.OrderBy(p => p.AppliesTo))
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
                // The array copy is taken inside the Read() scope, so callers iterate a fixed
                // snapshot after the lock is released, and later changes do not affect it.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
