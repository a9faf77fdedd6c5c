using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	/// <summary>
	/// A trivial base class for <see cref="ISpecifiesFileSync"/> implementations.
	/// </summary>
	internal abstract class FileSite : ISpecifiesFileSync
	{
		/// <summary>
		/// Gets the time period between successive saves of the SolraLor snapshot to file.
		/// </summary>
		public abstract TimeSpan Period
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the SolraLor snapshot may be synced to file now.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the snapshot may be synced to file now; otherwise, <c>false</c>.
		/// </returns>
		public abstract bool MaySyncToFileNow
		{
			get;
		}

		/// <summary>
		/// Gets the number of files to which to rotate on each sync.
		/// </summary>
		 uint ISpecifiesFileSync.RotatedFileCount
		{
			get
			{
				// Every specifier derived from this class keeps exactly one rotated file.
				return 1;
			}
		}

		/// <summary>
		/// Gets the path to the file that contains the <see cref="PRIRORA.SolraLor.Snapshot"/>.
		/// </summary>
		string ISpecifiesFileSync.FilePath
		{
			get
			{
				// Derived specifiers cannot supply a path through this base, so AssistantSite's
				// constructor throws on it when sync is enabled.
				throw new NotSupportedException();
			}
		}
	}
}
