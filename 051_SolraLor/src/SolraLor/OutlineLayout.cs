namespace SolraLor
{
	using System;

	/// <summary>
	/// Specifies that the SolraLor file sync is disabled in the default specifier.
	/// </summary>
	internal abstract class OutlineLayout : PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync
	{
		public abstract TimeSpan Period { get; }
		public abstract bool MaySyncToFileNow { get; }

		/// <summary>
		/// Declared explicitly so the path is reachable only through the interface, where it always
		/// throws; a layout that reports itself enabled would fail when the rotator is built.
		/// </summary>
		string PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.FilePath
		{
			get { throw new NotSupportedException(); }
		}

		uint PRIRORA.SolraLor.Snapshotting.ISpecifiesFileSync.RotatedFileCount
		{
			// A single rotated file is reported.
			get { return 1; }
		}
	}
}
