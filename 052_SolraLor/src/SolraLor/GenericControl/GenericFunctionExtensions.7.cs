/*
 * Reports whether a function keeps real storage: false for a null function, null storage or
 * NoGenericStorage, and true otherwise.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal static class GenericFunctionExtensions
	{
		public static bool HasRealStorage(this GenericFunction function)
		{
			if (function is null)
				return false;

			GenericStorage stores = function.GenericStorage;

			return stores is not null && !(stores is NoGenericStorage);

		}
	}
}
