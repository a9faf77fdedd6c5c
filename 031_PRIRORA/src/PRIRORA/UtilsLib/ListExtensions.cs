using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// Removal from lists by a predicate that is handed a state object.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Removes every item for which <paramref name="match"/> holds; returns how many were removed.
        /// </summary>
        public static int Remove<T, TState>(this List<T> list, TState state, Func<T, TState, bool> match)
        {
            PriroraAssert.Assert(list != null);
            PriroraAssert.Assert(match != null);
            return list.RemoveAll(item => match(item, state));
        }
    }
}
