/*
 * Returns true only when the function is non-null and has a storage that is not NoGenericStorage.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal static class GenericFunctionExtensions
	{
		public static bool HasStorage(this GenericFunction function)
		{
			if (function == null)
				return false;

			GenericStorage storage = function.GenericStorage;

			return storage != null && storage as NoGenericStorage == null;
		}
	}
}
