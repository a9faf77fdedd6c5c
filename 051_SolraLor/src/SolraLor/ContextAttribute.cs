using System;
using System.Collections.Generic;

using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Base class whose explicit id-generation member always throws NotSupportedException.
    /// </summary>
    internal abstract class ContextAttribute : IGeneratesIntUids
    {
        protected ContextAttribute()
        { }
        Int32 IGeneratesIntUids.GenerateNext(HashSet<Int32> currentKeywords)
            => throw new NotSupportedException();
    }
}
