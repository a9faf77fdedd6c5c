using PRIRORA.GenericFunctionLib;

namespace SolraLor.GenericControl
{
    internal static class GenericFunctionExtensions
    {
        /// <summary>
        ///     Returns <code>true</code> if <paramref name="function" /> has a non-null generic storage object that <em>is
        ///     not</em>
        ///     an instance of <see cref="NoGenericStorage" />; returns <code>false</code> otherwise.
        /// </summary>
        public static bool HasGenericStorage( this GenericFunction function )
        {
            // A null function is treated as having no storage rather than throwing.
            if( function == null )
                return false;

            GenericStorage storage = function.GenericStorage;
            // The "as" test makes any subclass of NoGenericStorage count as having no storage too,
            // so only real storage types return true.
            return storage != null && storage as NoGenericStorage == null;
        }
    }
}
