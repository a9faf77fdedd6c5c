using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// Base implementation of <see cref="ISpecifiesFileSync"/> that uses a
	/// single file and provides no file path of its own.
	/// </summary>
	internal abstract class ComponentLoaderRegistryTree : ISpecifiesFileSync
	{
		/// <summary>
		/// Explicit implementation that throws, so anything that reads FilePath fails on this base
		/// type.
		/// </summary>
		String ISpecifiesFileSync.FilePath
		{
			get { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Gets the synchronization routine frequency.
		/// </summary>
		public abstract TimeSpan Period { get; }

		/// <summary>
		/// Gets whether the SolraLor snapshot may be synchronized to file now.
		/// </summary>
		/// <value>
		/// Whether the SolraLor snapshot may be synchronized to file now.
		/// </value>
		public abstract Boolean MaySyncToFileNow { get; }

		uint ISpecifiesFileSync.RotatedFileCount
		{
			// A count of 1 means a single file with no rotation.
			get { return 1; }
		}
	}
}
