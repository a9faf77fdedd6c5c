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
    /// Holds a set of permissions behind a reader/writer lock and flags any change so the owner can
    /// persist it and then call ResetDataChanged.
    /// </summary>
    internal class StoreDictionarySymbolSite : IEnumerable<Permission>, IHasMutableData
    {
        private bool dataChanged;
        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public StoreDictionarySymbolSite()
        {
        }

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
        ///   Adds a new permission; implications are resolved using <see cref="Permission.AppliesTo" />.
        /// </summary>
        /// <returns>
        ///   <c>true</c>, if the permission was added, <c>false</c> otherwise; no changes are
        ///   made if the return value is <c>false</c>.
        /// </returns>
        /// <param name="permission">
        ///   The permission to be added; must be non-<c>null</c>.
        /// </param>
        public bool AttachAssemblyAndSaveStream(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // If any permission in the set is stronger than the one being set, we do nothing...
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any()
                    // ... nor if it already exists.
                    || !permissions.Add((Permission) permission.DeepClone()))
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

        public bool UpdateReferenceAndSaveStream(Permission permission)
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // If any permission in the set is equal to the one being removed, we remove it...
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

        public bool ProcessToolboxAndSaveStream()
        {
            permissionsLock.EnterWriteLock();

            try
            {
                // Clearing an empty set reports false and does not mark the data as changed.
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
            StringBuilder toStringBuilder = new StringBuilder();
            // Entries are sorted by AppliesTo so the text is stable whatever the hash set's
            // internal order.
            foreach (Permission permission in this.OrderBy(orderedPermission => orderedPermission.AppliesTo))
            {
                toStringBuilder.Append("\n\t");
                toStringBuilder.Append(permission);
            }

            toStringBuilder.AppendLine();

            return toStringBuilder.ToString();
        }

        #region Implementation of IEnumerable<out Permission>

        public IEnumerator<Permission> GetEnumerator()
        {
            using (permissionsLock.Read())
            {
                // The set is copied to an array under the read lock, so callers enumerate a
                // snapshot and writers are not blocked while they iterate.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        #endregion

        #region Implementation of IEnumerable

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
