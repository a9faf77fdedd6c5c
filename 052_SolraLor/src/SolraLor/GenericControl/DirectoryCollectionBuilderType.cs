/*
 * Extension that reports whether a generic function really stores state: false for a null
 * function, null storage, or `NoGenericStorage`.
 */
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal static class DirectoryCollectionBuilderType
    {
        public static bool SplitReference (this GenericFunction genericFunction)
        {
            if (genericFunction == null)
                return false;

            var storageFunction = genericFunction.GenericStorage;

            return storageFunction != null && storageFunction as NoGenericStorage == null;
        }
    }
}
