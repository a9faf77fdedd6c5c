/*
 * Keeps a set of Permission objects behind a ReaderWriterLockSlim. Adding, removing and clearing
 * run under the write lock and set DataChanged when the set really changes, and the flag stays set
 * until ResetDataChanged is called. Enumeration copies the set under the read lock, so callers,
 * ToString included, iterate a snapshot without holding the lock. CloneOptions refuses a
 * permission when a stored one already has the same AppliesTo and Target.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;

using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Permissions
{
    class OutlineInvoker : IEnumerable<Permission>, IHasMutableData
    {
        private bool dataChanged;
        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public OutlineInvoker()
        {
            // empty
        }

        public bool DataChanged { get { return dataChanged; } internal set { dataChanged = value; } } // thread-safe enough
        public void ResetDataChanged() { DataChanged = false; }

        public bool CloneOptions(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Two rejection paths exist: any stored permission with the same AppliesTo and
                // Target, or HashSet equality refusing the item. What is stored is the result of
                // DeepClone, not the instance passed in.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
                   !permissions.Add((Permission)permission.DeepClone()))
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

        public bool InsertPage(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // A permission that is absent returns false and leaves DataChanged untouched.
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

        public bool FormatVector()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and does not set DataChanged, so a clear
                // with nothing in it is not reported as a change.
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
            // The permissions come from this class's own enumerator, so sorting works on a copy
            // taken under the read lock. Each entry starts on a new tab-indented line, and a line
            // break ends the text.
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
                // ToArray copies the set while the read lock is held, so the returned enumerator
                // walks that copy after the lock is released.
                return permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
