using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Builds observable collections from sequences.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// A read-only observable snapshot of <paramref name="source"/>, taken now.
        /// </summary>
        public static ReadOnlyObservableCollection<T> BuildReadOnlyObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(source));
        }
    }
}
