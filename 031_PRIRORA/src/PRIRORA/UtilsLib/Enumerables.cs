using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class Enumerables
    {
        /// <summary>
        /// The items of all sequences in order, one after the other; null sequences are skipped.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(params IEnumerable<T>[] sequences)
        {
            return Flatten((IEnumerable<IEnumerable<T>>)sequences);
        }

        public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> sequences)
        {
            return sequences.Where(sequence => sequence != null).SelectMany(sequence => sequence);
        }

        /// <summary>
        /// The items of the sequence that are not null, in order.
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(item => item != null);
        }
    }
}
