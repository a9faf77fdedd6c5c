namespace PRIRORA.SolraLor.GenericControl
{
    using GenericFunctionLib;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    ///     A number of extension methods for the generic control library.
    /// </summary>
    internal static class GenericFunctionExtensions
    {
        /// <summary>
        ///     Checks if a generic function has actual storage.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         The null-type generic storage class should often be treated the same as no storage.
        ///         This detects that null-storage class, and returns true if genericFunction has an
        ///         actual storage class.
        ///     </para>
        /// </remarks>
        /// <param name="genericFunction">
        ///     The generic function on which to act.
        /// </param>
        /// <returns>
        ///     True if genericFunction exists and has a non-null generic storage class.
        /// </returns>
        public static bool HasActualStorage(this GenericFunction genericFunction)
        {
            // A null function counts as having no storage, so callers can pass an unset function
            // without checking it first.
            if (genericFunction == null)
            {
                return false;
            }

            var storage = genericFunction.GenericStorage;
            // A missing storage component and the null-storage class are treated alike; both
            // report false.
            if (storage == null)
            {
                return false;
            }

            // Only the null-storage type itself is excluded; any other storage class, including a
            // derived one, counts as actual storage.
            return !(storage is NoGenericStorage);
        }
    }
}
