using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public static class FunctionIdSignature
    {
        /// <summary>
        /// The key a stored value is filed under: name, regularity, regular and index, so a value
        /// loads back into the function with the same four parts.
        /// </summary>
        public static string SignatureString(this FunctionId functionId)
        {
            return functionId.Name + ":" + functionId.Regularity + ":" + functionId.Regular + ":" + functionId.Index;
        }
    }
}
