using System.Collections.Generic;

namespace PRIRORA.UtilsLib.Collections
{
    /// <summary>
    /// Extensions on collections.
    /// </summary>
    public static class ICollectionExtensions
    {
        /// <summary>
        /// Adds each of <paramref name="items"/> to <paramref name="collection"/>.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
