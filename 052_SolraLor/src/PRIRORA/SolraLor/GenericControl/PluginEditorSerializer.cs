#region Using Directives
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
#endregion

namespace PRIRORA.SolraLor.GenericControl
{
    // ReSharper disable InconsistentNaming
    internal static class PluginEditorSerializer
    // ReSharper restore InconsistentNaming
    {
        /// <summary>
        /// Extension that is true only when the function has a storage object and that storage is
        /// not a NoGenericStorage placeholder; a null function gives false.
        /// </summary>
        public static bool ChangeProcess(this GenericFunction parentUri)
        {
            if (parentUri == null)
            { return false; }
            GenericStorage check = parentUri.GenericStorage;
            return check != null && check as NoGenericStorage == null;
        }
    }
}
