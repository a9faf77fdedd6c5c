/*
 * Holds the permission set behind a ReaderWriterLockSlim: writes take the write lock, and
 * enumeration copies a snapshot inside the read lock. Every effective change sets DataChanged,
 * which stays set until ResetDataChanged clears it. At most one permission is kept per AppliesTo
 * and Target pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;

namespace SolraLor
{
	// Represents a collection of all permissions in the database. Unlike other collections, this one does not notify when
	// it changes because there is no need.
	// That said, this class should be kept internal as it does not provide thread safety guarantees.
	internal class PermissionCollection : IEnumerable<Permission>, IHasMutableData
	{
		public bool DataChanged
		{
			get { return dataChanged; }
			internal set { dataChanged = value; }
		}

		public PermissionCollection()
		{}

		public void ResetDataChanged()
		{
			DataChanged = false;
		}

		public bool Add(Permission permission)
		{
			permissionsLock.EnterWriteLock();
			try
			{
				// Queries the HashSet directly rather than this, whose enumerator takes the read
				// lock; entering that lock while holding the write lock would throw under the
				// default no-recursion policy. A second permission for the same pair is refused
				// even when its levels differ.
				if (permissions
					    .ApplyingTo(permission.AppliesTo)
					    .TargetingDomain(permission.Target).Any() == true)
				{
					return false;
				}
				if (!permissions.Add((Permission) permission.DeepClone()))
					return false;
				DataChanged = true;
				return true;
			}
			finally
			{
				permissionsLock.ExitWriteLock();
			}
		}

		public bool Remove(Permission permission)
		{
			permissionsLock.EnterWriteLock();
			try
			{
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

		public bool Clear()
		{
			permissionsLock.EnterWriteLock();
			try
			{
				// An empty collection reports false and leaves DataChanged untouched.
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
			var builder = new StringBuilder();
			foreach (var permission in this.OrderBy(item => item.AppliesTo))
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
				return permissions.ToArray().AsEnumerable().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private bool dataChanged;
		private readonly ReaderWriterLockSlim permissionsLock = new ReaderWriterLockSlim();
		private readonly HashSet<Permission> permissions = new HashSet<Permission>();
	}
}
