/*
 * Extension that reports whether a generic function has real storage.
 */
#region Using Directives
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
#endregion

namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal static class HasStorageExtension
    // ReSharper restore InconsistentNaming
    {
        public static bool HasStorage(this GenericFunction function)
        {
            if (function == null)
            { return false; }
            GenericStorage storage = function.GenericStorage;
            // NoGenericStorage counts as no storage, so a null function, null storage or
            // NoGenericStorage all give false.
            return storage != null && storage as NoGenericStorage == null;
        }
    }
}
