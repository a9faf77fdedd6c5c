using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// Base class for file sync specifiers which only provide the sync period and whether syncing is currently allowed.
	/// </summary>
	/// <remarks>
	/// The file path is not supported and a single rotated file is used.
	/// </remarks>
	internal abstract class PeriodicFileSyncSpecifier : ISpecifiesFileSync
	{
		#region Properties

		/// <summary>
		/// Gets the period between syncs.
		/// </summary>
		public abstract TimeSpan Period { get; }

		/// <summary>
		/// Gets whether the snapshot may be synced to file now.
		/// </summary>
		public abstract bool MaySyncToFileNow { get; }

		/// <summary>
		/// Path-based sync is not offered here; reading FilePath through the interface throws.
		/// </summary>
		string ISpecifiesFileSync.FilePath => throw new NotSupportedException();

		/// <summary>
		/// Keeps a single file, so each save replaces the only snapshot kept.
		/// </summary>
		uint ISpecifiesFileSync.RotatedFileCount => 1;

		#endregion
	}
}
