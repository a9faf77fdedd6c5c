using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Tests on single values.
    /// </summary>
    public static class ValueExtensions
    {
        /// <summary>
        /// Whether <paramref name="value"/> equals one of <paramref name="values"/>.
        /// </summary>
        public static bool IsIn<T>(this T value, params T[] values)
        {
            return values.Contains(value, EqualityComparer<T>.Default);
        }
    }
}
