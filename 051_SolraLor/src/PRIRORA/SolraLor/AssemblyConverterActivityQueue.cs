using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// A thread-safe collection of <see cref="Permission"/>s.
    /// </summary>
    internal class AssemblyConverterActivityQueue : IEnumerable<Permission>, IHasMutableData
    {
        #region Private data members.
        /// <summary>
        /// Written under the write lock but read and reset without it.
        /// </summary>
        private bool dataChanged;

        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();

        private readonly HashSet<Permission> permissions = new HashSet<Permission>();
        #endregion
        #region Constructors.

        /// <summary>
        /// Instantiates a new <see cref="AssemblyConverterActivityQueue"/>.
        /// </summary>
        public AssemblyConverterActivityQueue()
        {}
        #endregion
        #region Public properties.

        /// <summary>
        /// Gets whether the data has changed.
        /// </summary>
        public bool DataChanged { get { return dataChanged; } internal set { dataChanged = value; } }
        #endregion

        #region Public methods.

        /// <summary>
        /// Resets <see cref="DataChanged"/>.
        /// </summary>
        public void ResetDataChanged() => DataChanged = false;

        // Adds the given permission to the collection.
        public bool ChangeDeploymentAndFindStore(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // A permission is refused if any existing one applies to the same scope and
                // target, even if it is not equal; otherwise a deep clone is stored so later
                // changes to the caller's object do not reach the set.
                if (
                    //Checking whether there's a permission for the target (existing in a different parent).
                    this.permissions.ApplyingTo(permission.AppliesTo)
                       .TargetingDomain(permission.Target)
                       .Any() || !this.permissions.Add((Permission)permission.DeepClone()))
                    return false;
                // Set only when the set really changed, so failed adds leave DataChanged
                // untouched.
                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        // Removes the permission from the collection.
        public bool CleanContextAndFindStore(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                if (!permissions.Remove(permission)) return false;
                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        // Clears the collection.
        public bool CloseFormAndFindStore()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an empty set reports false and does not mark data changed.
                if (permissions.Count == 0) return false;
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
            var scopes = new StringBuilder();
            // Iterates a snapshot via GetEnumerator, so the lock is not held while formatting.
            foreach (var permission in this.OrderBy(item => item.AppliesTo))
            {
                scopes.Append("\n\t");
                scopes.Append(permission);
            }
            scopes.AppendLine();
            return scopes.ToString();
        }
        // This returns an enumerator from a shallow copy of the permissions.
        // Changes to permissions in the server will not be reflected in the returned set and the enumerator.
        // This prevents deadlocks.
        /// <inheritdoc/>
        public IEnumerator<Permission> GetEnumerator()
        {
            // The read lock is held only while the array copy is made, then released before
            // enumeration begins.
            using (permissionsLock.Read())
                return permissions.ToArray().AsEnumerable().GetEnumerator();
        }

        /// <inheritdoc/>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion
    }
}
