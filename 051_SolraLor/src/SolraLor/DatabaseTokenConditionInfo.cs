/*
 * Abstract base for ISpecifiesFileSync that implements FilePath and RotatedFileCount explicitly,
 * leaving subclasses to supply only Period and MaySyncToFileNow.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Helper class that makes implementing <see cref="ISpecifiesFileSync"/> easier.
	/// </summary>
	internal abstract class DatabaseTokenConditionInfo : ISpecifiesFileSync
	{
		#region Protected

		protected DatabaseTokenConditionInfo()
		{}

		#endregion

		#region API

		string ISpecifiesFileSync.FilePath
		{
			get
			{
				// Any read through the interface throws; a subclass needs a path only by
				// re-implementing ISpecifiesFileSync itself.
				throw new NotSupportedException();
			}
		}

		uint ISpecifiesFileSync.RotatedFileCount
		{
			get
			{
				// The rotated file count is fixed at 1 for every subclass.
				return 1;
			}
		}

		public abstract TimeSpan Period { get; }
		public abstract bool MaySyncToFileNow { get; }

		#endregion
	}
}
