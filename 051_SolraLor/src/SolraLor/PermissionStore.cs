/*
 * Keeps a set of Permission objects behind a reader-writer lock, and flags every successful change
 * through DataChanged until ResetDataChanged clears it. All writes take the write lock.
 * Enumeration copies the set under the read lock, so callers iterate a snapshot and may change the
 * store while iterating.
 */
using System.Collections;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class PermissionStore : IEnumerable<Permission>, IHasMutableData
    {
        #region Setup/Takedown

        public PermissionStore()
        {
        }

        #endregion

        #region Implementation of IHasMutableData

        public bool DataChanged { get; internal set; }

        public void ResetDataChanged()
        {
            DataChanged = false;
        }
        #endregion

        #region Internal Methods
        public bool TryAdd(Permission permission)
        {
            #region Sanity Checks
            #endregion
            permissionsLock.EnterWriteLock();
            try
            {
                // A permission is refused when the ApplyingTo and TargetingDomain filters find any
                // existing one for the same AppliesTo and Target. What gets stored is the
                // DeepClone result, not the argument itself.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
                    !permissions.Add((Permission) permission.DeepClone()))
                    return false;
                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        public bool TryRemove(Permission permission)
        {
            #region Sanity Checks
            #endregion

            permissionsLock.EnterWriteLock();
            try
            {
                // Matching uses the HashSet's default equality for Permission, applied against the
                // stored DeepClone results.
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

        public bool TryClear()
        {
            permissionsLock.EnterWriteLock();
            try
            {

                // Clearing an empty store returns false and leaves DataChanged untouched.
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

        public override string ToString()
        {
            var retVal = new StringBuilder();
            // Each permission goes on its own tab-indented line, sorted by AppliesTo, followed by
            // a final line break; an empty store gives only that line break.
            foreach (var constraint in this.OrderBy(permission => permission.AppliesTo))
            {
                retVal.Append("\n\t");
                retVal.Append(constraint);
            }
            retVal.AppendLine();
            return retVal.ToString();
        }
        #endregion

        #region Fields and members

        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();
        #endregion

        #region Implementation of IEnumerable

        public IEnumerator<Permission> GetEnumerator()
        {
            // ToArray runs while the read lock is held, so the returned enumerator walks a copy
            // that later writes cannot change.
            using (permissionsLock.Read())
                return permissions.ToArray().AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
