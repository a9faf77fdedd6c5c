using System.Collections;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Writes collections as text.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The items of <paramref name="items"/> separated by ", " (null items as "null").
        /// </summary>
        public static string AsString(this IEnumerable items)
        {
            return string.Join(", ", items.Cast<object>().Select(item => item?.ToString() ?? "null"));
        }
    }
}
