using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Add extension methods relating to the <see cref="ListDomain"/> contract.
    /// </summary>
    internal static class AspectSetPaneEditor
    {
        /// <summary>
        /// Check if given <see cref="GenericFunction"/> is using <see cref="GenericStorage"/>.
        /// </summary>
        /// <param name="genericFunction">A <see cref="GenericFunction"/>.</param>
        /// <returns>true if <see cref="GenericFunction.GenericStorage"/> is not <see cref="NoGenericStorage"/>.</returns>
        public static bool ListDomain(this GenericFunction genericFunction)
        {
            // A null function counts as not using storage rather than throwing.
            if (genericFunction == null)
            {
                return false;
            }

            var genericStorage = genericFunction.GenericStorage;

            // A null storage is treated the same as NoGenericStorage, so only a real storage
            // object returns true.
            return genericStorage != null && ((genericStorage as NoGenericStorage) == null);
        }
    }
}
