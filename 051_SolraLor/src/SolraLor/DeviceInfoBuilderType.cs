/*
 * One shared instance, created by composition, holds a single host table and a lock object, and
 * hands the same two objects to every caller.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Manager for host tables used as sessions.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Can't imagine a case -- or the scenario now -- where disposing hosts would be generically necessary.")]
	sealed class DeviceInfoBuilderType
	{
		readonly NetTable localHost = new NetTable();
		readonly object localHostControlSync = new object();

		public NetTable SearchDevice
		{
			get
			{
				return localHost;
			}
		}

		/// <summary>
		/// Returns the same lock object on every read, so all callers can lock on one object around
		/// table access.
		/// </summary>
		public object AllocateTemplate
		{
			get
			{
				return localHostControlSync;
			}
		}
	}
}
