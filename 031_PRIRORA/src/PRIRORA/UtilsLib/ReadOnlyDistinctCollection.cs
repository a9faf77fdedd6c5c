using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A read-only collection that holds each item once, in the order first given.
    /// </summary>
    public sealed class ReadOnlyDistinctCollection<T> : IReadOnlyCollection<T>
    {
        private readonly T[] items;

        public ReadOnlyDistinctCollection(IEnumerable<T> items)
        {
            this.items = items.Distinct().ToArray();
        }

        public int Count => items.Length;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
