/*
 * Keeps a set of permissions behind a reader-writer lock and raises DataChanged only when an add,
 * remove or clear actually alters the set. Adding refuses a permission when the set, filtered by
 * ApplyingTo and TargetingDomain on its AppliesTo and Target, is non-empty, and stores the result
 * of DeepClone. Enumeration copies the set to an array under the read lock, so callers iterate a
 * snapshot. ToString and any other enumeration build on that snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal class ToolbarSettingsConditionSet : IEnumerable<Permission>, IHasMutableData
    {
        /// <summary>
        /// Whether the collection has been changed since the flag was last reset.
        /// </summary>
        public bool DataChanged { get => dataChanged; internal set => dataChanged = value; }

        public void ResetDataChanged() => DataChanged = false;

        // lock guarding the permission set and the changed flag against concurrent access
        private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();

        private bool dataChanged;
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

        public ToolbarSettingsConditionSet()
        {
        }

        public bool ReplaceSolutionAndPublishAssistant(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // The filter check runs before Add, so a second permission for the same AppliesTo
                // and Target is refused even if it is not equal. Add also returns false for an
                // equal element, and in both cases DataChanged stays untouched.
                if (permissions.ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() || !permissions.Add((Permission)permission.DeepClone()))
                    return false;
                DataChanged = true;
                return true;
            }
            finally
            {
                permissionsLock.ExitWriteLock();
            }
        }

        public bool ProcessResourceAndPublishAssistant(Permission permission)
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Remove matches by the set's equality, so a permission not in the set returns
                // false and leaves the flag alone.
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

        public bool TestFunctionAndPublishAssistant()
        {
            permissionsLock.EnterWriteLock();
            try
            {
                // Clearing an empty set returns false, so the flag marks only real changes.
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

        /// <summary>
        /// Override of ToString method for user-friendly output, listing the permissions ordered by the address they apply to.
        /// </summary>
        /// <returns>String representation of permissions</returns>
        public override string ToString()
        {
            StringBuilder returnString = new StringBuilder();

            // Goes through GetEnumerator, so it sorts a locked snapshot rather than the live set.
            foreach (Permission permission in this.OrderBy(p => p.AppliesTo))
            {
                returnString.Append("\n\t");
                returnString.Append(permission);
            }
            returnString.AppendLine();
            return returnString.ToString();
        }

        public IEnumerator<Permission> GetEnumerator()
        {
            // The read lock is held only while the array copy is made. The returned enumerator
            // walks that copy, so later writes cannot disturb it.
            using (permissionsLock.Read())
                return permissions.ToArray().AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
