using PRIRORA.SolraLor;

namespace SolraLor
{
	/// <summary>
	/// Base class for implementation of mutable deserializable objects.
	/// </summary>
	internal abstract class ComponentOptionsRegistryTree:IHasMutableData
	{
		#region IHasMutableData Members
		/// <summary>
		/// Gets a value indicating whether the object's data has changed since the last call to
		/// <see cref="ResetDataChanged"/>.
		/// </summary>
		/// <value>
		/// <c>True</c>, if the object's data changed since the last call to <see cref="ResetDataChanged"/>.
		/// </value>
		public abstract bool DataChanged { get; }

		/// <summary>
		/// After this call, DataChanged should report false until the data changes again.
		/// </summary>
		public abstract void ResetDataChanged();

		#endregion
	}
}
