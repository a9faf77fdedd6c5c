/*
 * Extension that reports whether a generic function keeps real storage; it returns false for a
 * null function, null storage or NoGenericStorage.
 */
using System.Runtime.CompilerServices;
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal static class GenericFunctionExtensions
    {
        public static bool HasStorage(this GenericFunction genericFunction)
        {
            if (null == genericFunction)
                return false;
            var storage = genericFunction.GenericStorage;
            return null != storage && !(storage is NoGenericStorage);
        }
            
    }
}
