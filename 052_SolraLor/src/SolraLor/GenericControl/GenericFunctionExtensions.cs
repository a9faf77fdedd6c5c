namespace SolraLor.GenericControl
{
	using PRIRORA.GenericFunctionLib;

	internal static class GenericFunctionExtensions
	{
		/// <summary>Whether the function has a real storage.</summary>
		/// <param name="genericFunction">The function.</param>
		/// <returns>True if the function has a storage that is not a <see cref="NoGenericStorage" />.</returns>
		public static bool HasStorage(this GenericFunction genericFunction)
		{
			if (genericFunction == null)
			{
				return false;
			}
			GenericStorage gs = genericFunction.GenericStorage;
			// A NoGenericStorage counts as no storage, the same as null.
			return gs != null && !(gs is NoGenericStorage);
		}
	}
}
