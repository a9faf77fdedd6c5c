/*
 * Extension check for whether a generic function has real storage. A null function, a null storage
 * or a NoGenericStorage placeholder all count as none.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;
using System.ComponentModel.Composition;
using Debug = System.Diagnostics.Debug;

namespace SolraLor.GenericControl
{
    internal static class AspectSettingsConditionInfo
    {
        public static bool HasStorage(this GenericFunction genericFunction)
        {
            if (genericFunction == null) return false;
            GenericStorage genericStorage = genericFunction.GenericStorage;
            if (genericStorage == null) return false;
            // Any storage other than the NoGenericStorage placeholder counts as real storage.
            return ((genericStorage as NoGenericStorage) == null);
        }
    }
}
