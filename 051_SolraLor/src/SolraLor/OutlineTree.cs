using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;

namespace SolraLor
{
	/// <summary>
	/// Base for host managers that do not list hosts and map every device to the default host ID.
	/// </summary>
	internal abstract class OutlineTree : IManagesHosts
	{
		/// <summary>
		/// Enumerating hosts throws, so callers must not rely on listing hosts through this base.
		/// </summary>
		public Host[] AllHosts
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Every device maps to HostID.Default whatever its ID, so distinct devices are not told
		/// apart by host.
		/// </summary>
		public HostID GetHostId(DeviceID deviceId)
		{
			return HostID.Default;
		}

		#region IManagesHosts Events

		/// <summary>
		/// Occurs before a host ID is allocated.
		/// </summary>
		public abstract event EventHandler<HostIdAllocationEventArgs> HostIDToBeAllocated;

		/// <summary>
		/// Occurs when a host ID is deallocated.
		/// </summary>
		public abstract event EventHandler<HostIdAllocationEventArgs> HostIDDeallocated;

		#endregion
	}
}
