/*
 * Reports whether a function has real storage: false for a null function, null storage, or a
 * NoGenericStorage placeholder.
 */
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    static class GenericFunctionExtensions
    {
        public static bool HasGenericStorage(this GenericFunction genericFunction) {
            if (genericFunction==null)
                    return false;
            var p = genericFunction.GenericStorage ;
            return (p != null) && ((p as NoGenericStorage)==null);
        }
    }
}
