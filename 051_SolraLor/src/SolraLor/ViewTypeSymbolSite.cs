/*
 * Abstract base implementing IGeneratesIntUids explicitly; GenerateNext throws
 * NotSupportedException for any set passed in.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.SolraLor;

    internal abstract class ViewTypeSymbolSite : IGeneratesIntUids
    {
        protected ViewTypeSymbolSite()
        {
        }

        int IGeneratesIntUids.GenerateNext(HashSet<int> activeSession)
        {
            throw new NotSupportedException();
        }
    }
}
