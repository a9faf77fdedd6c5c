using PRIRORA.GenericFunctionLib;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	static class HasGenericStorageExtension
#pragma warning restore 1591
	{
#pragma warning disable 1591
		/// <summary>
		/// True only for a non-null function whose GenericStorage is set and is not a
		/// NoGenericStorage.
		/// </summary>
		public static bool HasGenericStorage(this GenericFunction function)
#pragma warning restore 1591
		{
			return function != null &&
				function.GenericStorage != null &&
				function.GenericStorage is NoGenericStorage == false;
		}
	}
}
