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
	/// Set of permissions guarded by a reader/writer lock; DataChanged is raised by any mutation
	/// that actually alters the set.
	/// </summary>
	internal class PermissionsSet: IEnumerable<Permission>, IHasMutableData
	{
        private bool dataChanged;
		/// <summary>
		/// Indicates whether any change has been made to the permissions set after construction or most recent reset.
		/// </summary>
		public bool DataChanged
		{
            get => this.dataChanged;
            internal set => this.dataChanged = value;
        }

		public void ResetDataChanged()
		{
			DataChanged = false;
		}

		private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
        private readonly HashSet<Permission> permissions = new HashSet<Permission>();

		public PermissionsSet() { }

		/// <summary>
		/// Adds a copy of the permission to the set and returns true.
		/// Returns false if a permission applying to the same address and targeting
		/// the same IO domain is already present in the set.
		/// </summary>
		/// <param name="permission">Permission to add to the set.</param>
		/// <returns>True if the permission was added, false if there is already
		/// a conflicting permission.</returns>
		public bool Add(Permission permission)
		{
            this.permissionsLock.EnterWriteLock();
			try
			{
				// The conflict check runs under the same write lock as the insert, so two callers
				// cannot both add a permission for the same address and domain.
				if (this.permissions.AsEnumerable().ApplyingTo(permission.AppliesTo).TargetingDomain(permission.Target).Any() ||
					!this.permissions.Add((Permission)permission.DeepClone()))
				{
					return false;
				}
				DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// If that particular permission was previously added to the set, returns true and
		/// removes the exact permission in question.
		/// If no such permission was previously added, returns false.
		/// </summary>
		/// <param name="permission"></param>
		/// <returns></returns>
		public bool Remove(Permission permission)
		{
            this.permissionsLock.EnterWriteLock();
			try
			{
                // Removal uses the set's equality, so this matches the stored clone only if
                // Permission equality compares by value.
                if (!this.permissions.Remove(permission))
                {
                    return false;
                }
                DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// If any permissions were previously added to the set,
		/// resets the set to be empty and returns true.
		/// If the set was already empty, returns false.
		/// </summary>
		/// <returns></returns>
		public bool Clear()
		{
            this.permissionsLock.EnterWriteLock();
			try
			{
				// Clearing an empty set leaves DataChanged untouched, so callers can rely on it
				// meaning a real change.
				if (this.permissions.Count == 0)
				{
					return false;
				}
				this.permissions.Clear();
				DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

        public override string ToString()
        {
            var result = new StringBuilder();
            // Enumerates a snapshot, so the lock is not held while formatting and ordering by
            // AppliesTo.
            foreach (var permission in from p in this orderby p.AppliesTo select p)
            {
                result.Append("\n\t");
                result.Append(permission);
            }
            result.AppendLine();
            return result.ToString();
        }

        public IEnumerator<Permission> GetEnumerator()
        {
            using (this.permissionsLock.Read())
            {
                // Copying to an array inside the read lock returns a snapshot; callers may iterate
                // while other threads modify the set.
                return this.permissions.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
	}
}
