using System.ComponentModel.Composition;
using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Holds shared resources used by the global <see cref="NetTable"/>
	/// instance.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class ContextRegistryTree
	{
		/// <summary>
		/// One table per shared instance; callers that change it are expected to hold JoinAspect.
		/// </summary>
		private readonly NetTable netTable = new NetTable();
		/// <summary>
		/// Private lock object, so outside code cannot take it by locking on this instance.
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// Gets the active <see cref="NetTable"/>.
		/// </summary>
		/// <value>
		/// The current <see cref="NetTable"/> that will
		/// be used by global instance of this class.
		/// </value>
		public NetTable DetachBookmark
		{
			get { return netTable; }
		}

		/// <summary>
		/// Gets per-object lock to be used when modifying the properties of the
		/// global instance of this class.
		/// </summary>
		/// <value>
		/// A <see cref="System.Object"/> representing a per-object lock.
		/// </value>
		public object JoinAspect
		{
			get { return syncRoot; }
		}
	}
}
