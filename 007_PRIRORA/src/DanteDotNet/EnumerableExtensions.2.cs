using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace DanteDotNet {
    internal static class EnumerableExtensions {
        /// <summary>
        ///     Joins the string representations of the items in <paramref name="e" />, separated by commas.
        /// </summary>
        /// <typeparam name="T">
        ///     The type of items being joined.
        /// </typeparam>
        /// <param name="e">
        ///     The items to join.
        /// </param>
        /// <returns>
        ///     The comma-separated string representation of <paramref name="e" />.
        /// </returns>
        public static string ToCommaSeparatedString<T>(this IEnumerable<T> e) {
            // The flag x is true only before the first item, so separators go between items and
            // never lead; an empty sequence yields an empty string.
            var w = new StringBuilder();
            bool x = true;
            foreach (T z in e) {
                if (!x) {
                    w.Append(", ");
                }
                // Append(object) writes nothing for a null item, so a null element shows as an
                // empty slot between commas, e.g. "a, , b".
                w.Append(z);
                x = false;
            }
            return w.ToString();
        }
        /// <summary>
        ///     Joins items from <paramref name="e" /> into a <code>Dictionary</code>.
        /// </summary>
        /// <typeparam name="TKey">
        ///     The type of keys contained in <paramref name="e" />.
        /// </typeparam>
        /// <typeparam name="TValue">
        ///     The type of values contained in <paramref name="e" />.
        /// </typeparam>
        /// <param name="e">
        ///     The items to join into a <code>Dictionary</code>.
        /// </param>
        /// <returns>
        ///     A <code>Dictionary</code> containing items from <paramref name="e" />.
        /// </returns>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> e) {
            // Duplicate keys in the input make the LINQ ToDictionary throw ArgumentException
            // rather than keep one value.
            return e.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
    }
}
