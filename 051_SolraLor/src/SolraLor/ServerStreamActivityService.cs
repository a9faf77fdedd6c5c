/*
 * Abstract IHasMutableData base; subclasses implement DataChanged and ResetDataChanged.
 */
using PRIRORA.SolraLor;

namespace SolraLor
{
	internal abstract class ServerStreamActivityService : IHasMutableData
	{
		public abstract bool DataChanged { get; }
		public abstract void ResetDataChanged();
	}
}
