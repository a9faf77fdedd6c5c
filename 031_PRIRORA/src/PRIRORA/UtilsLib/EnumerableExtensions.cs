using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Writes sequences as text.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items of <paramref name="items"/> as text (null items as "null"): one a line when
        /// <paramref name="newLineDelimit"/>, else separated by a space when
        /// <paramref name="spaceDelimit"/>, else by <paramref name="delimiter"/>. A null sequence
        /// gives "".
        /// </summary>
        public static string AsString<T>(this IEnumerable<T> items, bool newLineDelimit = false, bool spaceDelimit = false, string delimiter = ", ")
        {
            if (items == null)
                return string.Empty;

            var separator = newLineDelimit ? Environment.NewLine : spaceDelimit ? " " : delimiter;
            return string.Join(separator, items.Select(item => item?.ToString() ?? "null"));
        }

        /// <summary>
        /// Runs <paramref name="action"/> on each item of <paramref name="items"/> in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }

        /// <summary>
        /// Disposes each item of <paramref name="items"/> in order, skipping nulls.
        /// </summary>
        public static void DisposeAll<T>(this IEnumerable<T> items) where T : IDisposable
        {
            foreach (T item in items)
                item?.Dispose();
        }

        /// <summary>
        /// True when <paramref name="predicate"/> holds for every item; true for an empty sequence.
        /// </summary>
        public static bool ForAll<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            return items.All(predicate);
        }

        /// <summary>
        /// A deep clone of each item, in order.
        /// </summary>
        public static IEnumerable<T> DeepClones<T>(this IEnumerable<T> items) where T : IDeepCloneable
        {
            return items.Select(item => (T)item.DeepClone());
        }

        /// <summary>
        /// The distinct items as a set, compared by <paramref name="comparer"/> or by default.
        /// </summary>
        public static HashSet<T> ToHashSet<T>(IEnumerable<T> items, IEqualityComparer<T> comparer = null)
        {
            return new HashSet<T>(items, comparer ?? EqualityComparer<T>.Default);
        }
    }
}
