/*
 * Abstract base that implements IGeneratesIntUids only explicitly, and any call to GenerateNext
 * through that interface throws NotSupportedException.
 */
using PRIRORA.SolraLor;
using System;
using System.Collections.Generic;

namespace SolraLor
{
    internal abstract class FunctionSetEditorSerializer : IGeneratesIntUids
    {
        protected FunctionSetEditorSerializer()
        {
        }

        int IGeneratesIntUids.GenerateNext(HashSet<int> _)
        {
            throw new NotSupportedException();
        }
    }
}
