/*
 * Base for pooled objects that own a single collection, created in the constructor and emptied by
 * Reset so that a pooled instance can be reused.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.MemoryPool;

namespace Diagnostics
{
    internal abstract class PathToken<TCollection, TItem> : IMemoryPoolable where TCollection : ICollection<TItem>, new()
    {
        protected readonly TCollection Collection;

        public abstract void Free();

        protected
        PathToken()
        {
            // Value-type collections, whose default is not null, are built through
            // GetDefaultValue; reference types use their parameterless constructor.
            Collection = (default(TCollection) != null) ? (TCollection)typeof(TCollection).GetDefaultValue() : new TCollection();
        }

        public void Reset() { Collection.Clear(); }
    }
}
