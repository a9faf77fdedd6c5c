/*
 * HasStorage is true only for a non-null function whose storage exists and is not a
 * NoGenericStorage.
 */
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal static class GenericFunctionExtensions
    {
        public static bool HasStorage(this GenericFunction function)
        {
            if (function == null)
            {
                return false;
            }
            var storage = function.GenericStorage;
            return storage != null && storage as NoGenericStorage == null;
        }
    }
}
