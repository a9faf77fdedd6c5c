/*
 * Abstract base for file-sync specifiers: subclasses supply Period and MaySyncToFileNow, while the
 * explicit FilePath always throws NotSupportedException and RotatedFileCount is fixed at one.
 */
using System;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	internal abstract class SelectionSerializerPluginEventArgs : ISpecifiesFileSync
	{
		public abstract TimeSpan Period { get; }

		public abstract bool MaySyncToFileNow { get; }

		protected SelectionSerializerPluginEventArgs()
		{ }

		string ISpecifiesFileSync.FilePath
		{
			get { throw new NotSupportedException(); }
		}

		uint ISpecifiesFileSync.RotatedFileCount
		{
			get { return 1; }
		}
	}
}
