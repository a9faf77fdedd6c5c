/*
 * Abstract IGeneratesIntUids base whose explicit GenerateNext, callable only through the
 * interface, throws NotSupportedException for any set passed in.
 */
using PRIRORA.SolraLor;
using System;
using System.Collections.Generic;

namespace SolraLor
{
    internal abstract class WindowTreeOutlineAttribute :
        IGeneratesIntUids
    {
        protected WindowTreeOutlineAttribute() : base()
        {
        }

        int IGeneratesIntUids.GenerateNext(HashSet<int> lockCache) => throw new NotSupportedException();
    }
}
