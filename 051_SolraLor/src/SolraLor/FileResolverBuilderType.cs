using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Stores access permissions.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "New functionality would not be added requiring to call methods of base types.")]
    class FileResolverBuilderType: IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Initialise new instance.
        /// </summary>
        public FileResolverBuilderType()
        {}

        #region IHasMutableData Members

        /// <summary>
        /// Returns whether data has changed since <see cref="ResetDataChanged"/> was last called.
        /// </summary>
        public bool DataChanged
        {
            get
            {   
                // Read without taking the lock; the flag is set under the write lock by the
                // mutating methods.
                return dataChanged;
            }
            internal set
            {
                dataChanged = value;
            }
        }

        /// <summary>
        /// Resets the <see cref="DataChanged"/> property to false.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }

        #endregion

        /// <summary>
        /// Adds a new permission if it does not yet exist.
        /// </summary>
        /// <param name="permission">Permission to add.</param>
        /// <returns>True if <paramref name="permission"/> did not exist and was added, false if it already existed.</returns>
        public bool DetachBuilderAndClearCommand(Permission permission)
        {
            rwLock.EnterWriteLock();
            try
            {                
                // A permission counts as a duplicate when any stored one has the same applies-to
                // and target, even if other fields differ.
                if (allPermissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any())
				    return false;

                // A deep clone is stored so later changes to the caller's object do not alter the
                // stored set.
                if (allPermissions.Add((Permission) permission.DeepClone())== false)
                    return false;

	            // The changed flag is raised only when the set actually changed, so unchanged
	            // state is not saved again.
	            DataChanged = true;
                return true;
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes an existing permission.
        /// </summary>
        /// <param name="permission">Permission to remove.</param>
        /// <returns>True if <paramref name="permission"/> existed and was removed from, false if it did not exist.</returns>
        public bool DisposeReferenceAndClearCommand(Permission permission)
        {
            rwLock.EnterWriteLock();
            try
            { 
                // Removal uses the set's equality, not the applies-to and target match used when
                // adding.
                if (allPermissions.Remove(permission)== false)
                    return false;

	            DataChanged = true;
                return true;                
            }
            finally
            {
                rwLock.ExitWriteLock();
            }    
        }

        /// <summary>
        /// Clears all permissions previously added.
        /// </summary>
        /// <returns>True if any permissions actually existed and were removed (i.e. this instance was not empty), false otherwise.</returns>
        public bool NavigateMenuItemAndClearCommand()
        {
            rwLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and leaves the changed flag untouched.
                if (allPermissions.Count == 0)
                    return false;

                allPermissions.Clear();

				DataChanged = true;
                return true;
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// A string that represents the permissions stored in this instance.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            // Permissions are listed ordered by what they apply to, each on a new tab-indented
            // line.
            foreach (Permission permission in this.OrderBy(p => p.AppliesTo))
            {
                sb.Append ("\n\t");
                sb.Append(permission);
            }

            sb.AppendLine();

            return sb.ToString();
        }

        #region IEnumerable<Permission> Members
        public IEnumerator<Permission> GetEnumerator()
        {
            IEnumerator<Permission> localEnum;
            using (rwLock.Read())
            {
                // The set is copied to an array under the read lock, so enumeration sees a fixed
                // snapshot and needs no lock while iterating.
                localEnum = allPermissions.ToArray().AsEnumerable().GetEnumerator();
            }

	        return localEnum;
        }
        #endregion

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Implementation
        bool   dataChanged;
        readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();
        readonly HashSet<Permission> allPermissions = new HashSet<Permission>();
        #endregion
    }
}
