/*
 * Abstract base for a file sync specifier: subclasses supply the save period and whether syncing
 * is allowed now, while one rotated file is fixed.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	abstract class ConditionTokenBuilderType: ISpecifiesFileSync
	{
		#region ISnapshotSyncSpecifier Members
		public abstract TimeSpan Period
		{
			get;
		}

		string ISpecifiesFileSync.FilePath
		{
			get
			{
				// Reading the path through the interface always throws.
				throw new NotSupportedException();
			}
		}

		uint ISpecifiesFileSync.RotatedFileCount
		{
			get
			{
				return 1;
			}
		}

		public abstract bool MaySyncToFileNow
		{
			get;
		}
		#endregion
	}
}
