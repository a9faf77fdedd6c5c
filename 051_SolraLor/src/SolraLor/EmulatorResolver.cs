using System.Collections;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using Utils;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    /// <summary>
    /// Set of permissions guarded by one reader-writer lock, allowing at most one permission per
    /// applies-to address and target domain.
    /// </summary>
    internal class EmulatorResolver : IEnumerable<Permission>, IHasMutableData
    {
        private bool dataChanged = false;

        /// <summary>
        /// This member holds a ReaderWriterLockSlim which is used for concurrency control for the 
        /// instance member data for this type.
        /// </summary>
        private readonly ReaderWriterLockSlim dataLock = new ReaderWriterLockSlim();

        /// <summary>
        /// This member holds the data behind this type.
        /// </summary>
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public bool DataChanged
        {
            get
            {
                return dataChanged;
            }

            // The flag itself is not under the lock; it is only set while the write lock is held.
            internal set { dataChanged = value; }
        }

        public void ResetDataChanged() { DataChanged = false; }
        
        /// <summary>
        /// Adds a copy of the permission; false if the pair already has one or the set rejects it
        /// as equal.
        /// </summary>
        public bool SplitAspect(Permission permission)
        {
            dataLock.EnterWriteLock();
            try
            {
                // Checking the pair first blocks a second permission for the same pair even when
                // Permission equality treats the two as distinct. Storing a deep clone keeps later
                // changes to the caller's object out of the set.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() || !permissions.Add((Permission)permission.DeepClone()))
                {
                    return false;
                }
                DataChanged = true;
                return true;
            }
            finally { dataLock.ExitWriteLock(); }
        }

        public bool ExitActivator(Permission permission)
        {
            dataLock.EnterWriteLock();
            try
            {
                // Removal uses Permission equality, since the stored object is a clone and never
                // the caller's instance.
                if (!permissions.Remove(permission)) { return false; }
                DataChanged = true;
                return true;
            }
            finally { dataLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Empties the set; false on an already empty set so DataChanged is not raised for no
        /// change.
        /// </summary>
        public bool UnregisterControl()
        {
            dataLock.EnterWriteLock();
            try
            {
                if (permissions.Count == 0) { return false; }
                permissions.Clear();
                DataChanged = true;
                return true;
            }
            finally { dataLock.ExitWriteLock(); }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // Enumerates through this, so the lock used by GetEnumerator applies; entries are
            // ordered by applies-to address.
            foreach (Permission permission in this.OrderBy(GetAppliesTo))
            {
                builder.Append("\n\t");
                builder.Append(permission);
            }

            // One tab-indented line per permission follows a leading newline; an empty set gives
            // just the line terminator.
            builder.AppendLine();

            return builder.ToString();
        }
        
        private static Address GetAppliesTo(Permission permission)
        {
            return permission.AppliesTo;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A System.Collections.Generic.IEnumerator&lt;T&gt; that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<Permission> GetEnumerator()
        {
            // Enumeration goes through AttachFile with the data lock rather than over the set
            // directly.
            return permissions.AttachFile(dataLock);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An System.Collections.IEnumerator object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
