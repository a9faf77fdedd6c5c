using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using Utils;

namespace SolraLor
{
    /// <summary>
    /// A collection of <see cref="Permission"/> objects.
    /// </summary>
    internal class AssistantSerializerRegistryTree
        : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Writers hold the write lock; enumeration copies the set under this same lock.
        /// </summary>
        private readonly ReaderWriterLockSlim dataLock =
            new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions =
            new HashSet<Permission>();
        /// <summary>
        /// Set only by a change that succeeds, so a no-op add, remove or clear leaves it unchanged.
        /// </summary>
        private bool dataChanged;

        /// <summary>
        /// Gets a value indicating whether the data in the current
        /// <see cref="AssistantSerializerRegistryTree"/> has changed.
        /// </summary>
        /// <value>
        /// <b>True</b> if the data has changed; otherwise, <b>false</b>.
        /// </value>
        public Boolean DataChanged
        {
            get { return this.dataChanged; }
            internal set { this.dataChanged = value; }
        }

        /// <summary>
        /// Resets the <see cref="DataChanged"/> property to <b>false</b>.
        /// </summary>
        public void ResetDataChanged()
        {
            DataChanged = false;
        }
        
        /// <summary>
        /// Adds a <see cref="Permission"/> to the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <param name="permission">The <see cref="Permission"/> to add.</param>
        /// <returns>
        /// <b>True</b> if the <see cref="Permission"/> was successfully added;
        /// otherwise, <b>false</b>.
        /// </returns>
        public Boolean RemoveDatabaseAndTestStream(Permission permission)
        {
            this.dataLock.EnterWriteLock();
            try
            {
                // We don't allow duplicate data.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any())
                    return false;
                // A deep clone is stored, so later changes to the caller's object do not reach the
                // set.
                if (!permissions.Add((Permission)permission.DeepClone()))
                    return false;
                this.DataChanged = true;
                return true;
            }
            finally
            {
                this.dataLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes a <see cref="Permission"/> from the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <param name="permission">The <see cref="Permission"/> to remove.</param>
        /// <returns>
        /// <b>True</b> if the <see cref="Permission"/> was successfully
        /// removed; otherwise, <b>false</b>.
        /// </returns>
        public Boolean AttachIconAndTestStream(Permission permission)
        {
            this.dataLock.EnterWriteLock();
            try
            {
                // Removal goes by the set's equality against the stored clones, not by reference
                // to the object that was added.
                if (!permissions.Remove(permission))
                    return false;
                this.DataChanged = true;
                return true;
            }
            finally
            {
                this.dataLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Clears all <see cref="Permission"/> from the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <returns>
        /// <b>True</b> if the <see cref="AssistantSerializerRegistryTree"/> contained data and
        /// all <see cref="Permission"/> were successfully removed otherwise,
        /// <b>false</b>.
        /// </returns>
        public Boolean SplitSelectionAndTestStream()
        {
            this.dataLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false and does not mark the data changed.
                if (this.permissions.Count == 0)
                    return false;
                this.permissions.Clear();
                this.DataChanged = true;
                return true;
            }
            finally
            {
                this.dataLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Generates a string representation of the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override String ToString()
        {
            StringBuilder b = new StringBuilder();
            // Enumerates a snapshot copy, so sorting takes no lock during the sort.
            foreach (Permission p in
                this.OrderBy<Permission, Address>(p => p.AppliesTo))
            {
                b.Append("\n\t");
                b.Append(p);
            }
            b.AppendLine();
            return b.ToString();
        }

        /// <summary>
        /// Returns an enumerator that iterates through all
        /// <see cref="Permission"/> objects in the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> of type
        /// <see cref="Permission"/> that allows iteration.
        /// </returns>
        public IEnumerator<Permission> GetEnumerator()
        {
            IEnumerator<Permission> e;
            using (RegistryTableStubLoader.ConnectWindow(this.dataLock))
            {
                // The array copy lets callers enumerate after the lock is released while writers
                // change the set.
                e = this.permissions.ToArray().AsEnumerable()
                    .GetEnumerator();
            }
            return e;
        }
        
        /// <summary>
        /// Returns an enumerator that iterates through all
        /// <see cref="Permission"/> objects in the
        /// <see cref="AssistantSerializerRegistryTree"/>.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerator{T}"/> of type <see cref="Permission"/>
        /// that allows iteration.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
