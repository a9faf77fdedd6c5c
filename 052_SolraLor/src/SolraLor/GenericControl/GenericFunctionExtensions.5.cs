/*
 * Adds a HasStorage extension that is false for a null function, a null storage or a
 * NoGenericStorage, and true otherwise.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    ///     Extensions for general convenience.
    /// </summary>
    internal static class GenericFunctionExtensions
    {
        public static bool HasStorage(this GenericFunction genericFunction)
        {
            if (genericFunction == null)
            {
                return false;
            }
            var storage = genericFunction.GenericStorage;
            // The as-cast also matches subclasses of NoGenericStorage, so they count as no storage
            // too.
            return storage != null && (storage as NoGenericStorage) == null;
        }
    }
}
