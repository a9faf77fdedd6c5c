/*
 * Holds a set of permissions behind a reader-writer lock and sets DataChanged whenever Add, Remove
 * or Clear actually alters the set; ResetDataChanged clears the flag. Enumeration works on an
 * array copy, so callers such as ToString can iterate without holding the lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Logicals
{
    internal class PermissionCollection : IEnumerable<Permission>, IHasMutableData
    {
        public bool DataChanged { get; internal set; }
        public void ResetDataChanged() { DataChanged = false; }

        public PermissionCollection() { }

        public bool Add(Permission permission)
        {
            _permissionsLock.EnterWriteLock();
            try
            {
                // A permission is refused when the set already holds one matching its AppliesTo
                // and Target, as filtered by ApplyingTo and TargetingDomain; otherwise a DeepClone
                // is stored rather than the caller's instance.
                if (_permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
                    !_permissions.Add((Permission) permission.DeepClone()))
                {
                    return false;
                }
                DataChanged = true;
                return true;
            }
            finally { _permissionsLock.ExitWriteLock(); }
        }

        public bool Remove(Permission permission)
        {
            _permissionsLock.EnterWriteLock();
            try
            {
                if (!_permissions.Remove(permission)) { return false; }
                DataChanged = true;
                return true;
            }
            finally { _permissionsLock.ExitWriteLock(); }
        }

        public bool Clear()
        {
            _permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and leaves DataChanged untouched.
                if (_permissions.Count == 0) { return false; }
                _permissions.Clear();
                DataChanged = true;
                return true;
            }
            finally { _permissionsLock.ExitWriteLock(); }
        }

        public override string ToString()
        {
            var str = new StringBuilder();
            // Entries are sorted by AppliesTo, each on its own tab-indented line.
            foreach (var perm in this.OrderBy(permission => permission.AppliesTo))
            {
                str.Append("\n\t");
                str.Append(perm);
            }

            str.AppendLine();
            return str.ToString();
        }

        readonly ReaderWriterLockSlim _permissionsLock = new ReaderWriterLockSlim();
        readonly HashSet<Permission> _permissions = new HashSet<Permission>();

        public IEnumerator<Permission> GetEnumerator()
        {
            using (_permissionsLock.Read())
            {
                // ToArray copies the set while the read scope is held; the returned enumerator
                // walks that copy after the lock is released.
                return _permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
