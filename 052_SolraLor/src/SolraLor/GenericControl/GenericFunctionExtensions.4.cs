/*
 * Tells whether a generic function keeps its value in real storage: a null function, missing
 * storage and the NoGenericStorage placeholder all count as having none.
 */
using System.Diagnostics.CodeAnalysis;
using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal static class GenericFunctionExtensions
    {
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "No idea why this is warning.")]
        public static bool HasStorage(this GenericFunction genericFunction)
        {
            if (genericFunction == null)
            {
                return false;
            }
            var storage = genericFunction.GenericStorage;
            return storage != null && !(storage is NoGenericStorage);
        }
    }
}
