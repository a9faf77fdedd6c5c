using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Represents a memory of permissions whose data can change over time. This class is thread safe.
    /// </summary>
    internal class PermissionsMemory : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Gets or sets a flag field that indicates whether or not the user data hosted by the
        /// <see cref="PermissionsMemory"/> instance have changed - and so has the need to be saved.
        /// </summary>
        public bool DataChanged
        {
            get { return _dataChanged; }
            internal set { _dataChanged = value; }
        }

        /// <summary>
        /// Clears only the flag; the set itself is left unchanged. Call it once the current
        /// contents have been saved.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        /// <summary>
        /// Adds a clone of the permission to the <see cref="PermissionsMemory"/> instance, unless a permission
        /// applying to the same address and targeting the same domain is already present.
        /// </summary>
        /// <param name="permission">The permission object to be added.</param>
        /// <returns>True if successful, False if the permission could not be added.</returns>
        public bool Add(Permission permission)
        {
            _lock.EnterWriteLock();
            try
            {
                // A permission is refused if one with the same AppliesTo and Target already
                // exists, even if the two are not equal. A clone is stored, so later changes to
                // the caller's object do not reach the set.
                if (_permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
                    !_permissions.Add((Permission) permission.DeepClone()))
                {
                    return false;
                }
            
                // Set only on a real change, so a refused add never marks the data as needing a
                // save.
                DataChanged = true;

                return true;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }
        public bool Remove(Permission permission)
        {
            _lock.EnterWriteLock();
            try
            {
                // HashSet.Remove returns false when the item is absent. In that case DataChanged
                // keeps its value.
                if (!_permissions.Remove(permission))
                {
                    //The permission was not a member of the set.
                    return false;
                }

                DataChanged = true;
                return true;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }
        public bool Clear()
        {
            _lock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and leaves DataChanged untouched.
                if (_permissions.Count == 0)
                {
                    return false;
                }

                _permissions.Clear();
            
                DataChanged = true;

                return true;
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns a human readable string representation of the <see cref="PermissionsMemory"/> instance.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            // Enumerates a snapshot through GetEnumerator, so no lock is held while the string is
            // built.
            foreach (var perm in this.OrderBy(p => p.AppliesTo))
            {
                builder.Append("\n\t");
                builder.Append(perm);
            }
            
            builder.AppendLine();

            return builder.ToString();
        }

        public IEnumerator<Permission> GetEnumerator()
        {
            // The array copy is taken under the read lock. Callers then enumerate it without the
            // lock, and writes made after that are not seen.
            using (_lock.Read())
            {
                return _permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Non public/Private properties and fields

        private bool _dataChanged;
        private readonly ReaderWriterLockSlim _lock =
            new ReaderWriterLockSlim();
        private readonly HashSet<Permission> _permissions = new HashSet<Permission>();

        #endregion
    }
}
