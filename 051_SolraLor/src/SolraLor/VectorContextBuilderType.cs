/*
 * Abstract snapshot base for reference-type states. Subclasses supply the current snapshot, the
 * change flag, data clearing and the flag reset.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class VectorContextBuilderType<TState> : ISnapshotable<TState>, ISnapshotable, IHasMutableData where TState : class
	{
		public abstract TState CurrentSnapshot
		{
			get;
		}

		public abstract bool DataChanged
		{
			get;
		}

		protected VectorContextBuilderType()
		{
		}

		public abstract void ClearSnapshotableData();

		public abstract void ResetDataChanged();

		public bool LoadSnapshot(TState snapshot)
		{
			return false;
		}
	}
}
