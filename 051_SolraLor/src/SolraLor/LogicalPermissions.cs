using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// This class holds a collection of <see cref="Permission" />s and tracks
	/// whether its content has changed.
	/// 
	/// Instances of this class do <b>not</b> modify the rights of its owner
	///  (the object to which the instance belongs).
	/// 
	/// This class is thread safe.
	/// </summary>
	internal class LogicalPermissions : IEnumerable<Permission>, IHasMutableData
	{
		/// <summary>
		/// Not guarded by the lock; a read can miss a change made at the same moment on another
		/// thread.
		/// </summary>
		private bool dataChanged;

		/// <summary>Used to synchronize access to the permissions.</summary>
		private readonly System.Threading.ReaderWriterLockSlim permissionsLock = new System.Threading.ReaderWriterLockSlim();

		private readonly HashSet<Permission> permissions = new HashSet<Permission>();

		public LogicalPermissions()
		{
		}

		public bool DataChanged {
			get => this.dataChanged;
			internal set => this.dataChanged = value;
		}

		public void ResetDataChanged()
		{
			this.DataChanged = false;
		}

		/// <summary>
		/// Returns false, and leaves the set as it is, when any permission already covers the same
		/// AppliesTo and Target.
		/// </summary>
		public bool Add(Permission permission)
		{
			this.permissionsLock.EnterWriteLock();
			try
			{
				// Checking and adding under one write lock means two threads cannot both add a
				// permission for the same pair.
				var actives = permissions.ApplyingTo(permission.AppliesTo)
				                           .TargetingDomain(permission.Target);

				// A deep clone is stored, so later changes to the caller's object do not affect
				// this collection.
				if (actives.Any() || !permissions.Add((Permission)permission.DeepClone()))
					return false;

				this.DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Warning: This method will not consider <b>equal</b> permissions beyond reference equality.
		/// </summary>
		public bool Remove(Permission permission)
		{
			this.permissionsLock.EnterWriteLock();
			try
			{
				// Because Add stores clones, the instance passed to Add is not the stored one;
				// remove an instance taken from enumeration.
				if (!permissions.Remove(permission))
					return false;

				this.DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

		/// <summary>
		///   <para>Removes all <see cref="Permission">Permissions</see> from the collection.</para>
		/// </summary>
		public bool Clear()
		{
			this.permissionsLock.EnterWriteLock();
			try
			{
				// An empty set gives false and leaves DataChanged unchanged.
				if (this.permissions.Count == 0)
					return false;

				this.permissions.Clear();
				this.DataChanged = true;
				return true;
			}
			finally
			{
				this.permissionsLock.ExitWriteLock();
			}
		}

		/// <summary>
		///   <para>
		///  Formats the <see cref="LogicalPermissions" /> instance into a multiline string,
		///  containing all the <see cref="Permission">Permissions</see>
		///  in its collection, in their <see cref="object.ToString" /> form.
		/// </para>
		///  </summary>
		public override string ToString()
		{
			var sb = new System.Text.StringBuilder();

			// Enumeration takes a snapshot under the read lock, so sorting does not hold the lock.
			// Each entry begins with a newline and a tab.
			foreach (var permission in this.OrderBy(permission => permission.AppliesTo))
			{
				sb.Append("\n\t");
				sb.Append(permission);
			}

			sb.AppendLine();
			return sb.ToString();
		}

		// ===================
		// IEnumerable members
		// ===================

		public IEnumerator<Permission> GetEnumerator()
		{
			using (this.permissionsLock.Read(null))
			{
				// The array copy lets callers enumerate after the lock is released, and a
				// concurrent Add or Remove cannot break the loop.
				return this.permissions.ToArray()
				           .AsEnumerable()
				           .GetEnumerator();
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
