using System.Collections.Generic;
using System.Linq;

namespace SolraLor.GenericControl
{
    /// <summary>
    /// Extension methods for items held in a file set.
    /// </summary>
    public static class TreeNodeRegistryTree
    {
        /// <summary>
        /// Gets the related items from the file set of the item, or an empty sequence if it has none.
        /// </summary>
        /// <typeparam name="T">Type of the item.</typeparam>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public static IEnumerable<T> ConnectWindow<T>(this T item)
            where T : DiskLayoutRegistryTree
        {
            // An item with no file set yields an empty sequence, so callers can enumerate without
            // a null check.
            return item.DetachBookmarkAndTestStream == null
                       ? Enumerable.Empty<T>()
                       : item.DetachBookmarkAndTestStream.RebuildXmlFile<T>();
        }

        /// <summary>
        /// Gets the other related items from the file set of the item, or an empty sequence if it has none.
        /// </summary>
        /// <typeparam name="T">Type of the item.</typeparam>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public static IEnumerable<T> TestStream<T>(this T item)
            where T : DiskLayoutRegistryTree
        {
            // Same null guard as ConnectWindow, but this returns the other related items of the
            // file set.
            return item.DetachBookmarkAndTestStream == null
                       ? Enumerable.Empty<T>()
                       : item.DetachBookmarkAndTestStream.SaveToolbox<T>();
        }
    }
}
