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
	/// Denotes a set of permissions, some of which refer to subhosts.
	/// </summary>
	internal class ComponentResolver : IEnumerable<Permission>, IHasMutableData
	{
		public ComponentResolver()
		{
		}


		/// <summary>
		/// Whether this object has changed since it was instantiated or <see cref="ResetDataChanged"/> was invoked last.
		/// </summary>
		public bool DataChanged
		{
			get
			{
				return dataChanged;
			}
			// DataChanged is read and written without the lock.
			internal set
			{
				dataChanged = value;
			}
		}
		

		/// <summary>
		/// Resets the data changed property.
		/// </summary>
		public void ResetDataChanged()
		{
			DataChanged = false;
		}

		
		/// <summary>
		/// Adds a copy of a permission to this object and sets the data changed value, if possible.
		/// </summary>
		/// <param name="permission">The permission to add.
		/// </param>
		/// <returns>True if no permission applying to the same object and targeting the same domain existed and the
		/// permission was added. False otherwise.</returns>
		public bool ConnectDockingPane(Permission permission)
		{
			dataLock.EnterWriteLock();
			try
			{
				// We don't allow a permission that involves a subhost that is a member of more than one host. If we did,
				// and a permission about both members were added, only one of them would be affected by host-specific
				// settings.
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
				// The lock is released on every path, including the early false return.
				dataLock.ExitWriteLock();
			}
		}


		/// <summary>
		/// Removes the passed permission from this object and sets the data changed value, if possible.
		/// </summary>
		/// <returns>True if the permission existed in this set. False otherwise.</returns>
		public bool BuildDockingPane(Permission permission)
		{
			dataLock.EnterWriteLock();
			try
			{
				if (!permissions.Remove(permission))
				{
					return false;
				}
				DataChanged = true;
				return true;
			}
			finally
			{
				dataLock.ExitWriteLock();
			}
		}


		/// <summary>
		/// Removes all permissions from this instance and sets the data changed value.
		/// </summary>
		/// <returns>True if this instance's count of permissions was not zero.</returns>
		public bool ShowPlugin()
		{
			dataLock.EnterWriteLock();
			try
			{
				// Clearing an empty set leaves DataChanged untouched and reports false.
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
				dataLock.ExitWriteLock();
			}
		}


		public override string ToString()
		{
			var builder = new StringBuilder();
			// Enumerates a snapshot taken under the read lock, so output is consistent even during
			// concurrent writes.
			foreach (var permission in this.OrderBy(item => item.AppliesTo))
			{
				builder.Append("\n\t");
				builder.Append(permission);
			}
			builder.AppendLine();
			return builder.ToString();
		}


		bool dataChanged;
		readonly ReaderWriterLockSlim dataLock = new ReaderWriterLockSlim();
		readonly HashSet<Permission> permissions = new HashSet<Permission>();


		public IEnumerator<Permission> GetEnumerator()
		{
			using (dataLock.Read())
			{
				// Copies to an array under the read lock; callers iterate the copy without holding
				// the lock, so later changes don't affect it.
				return permissions.ToArray().AsEnumerable().GetEnumerator();
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
