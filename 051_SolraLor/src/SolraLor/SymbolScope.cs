using System;
using System.Collections.Generic;

using PRIRORA.SolraLor;

namespace SolraLor
{
    /// <summary>
    /// Base class whose explicit decorated-part members always yield an empty sequence, whatever
    /// their arguments, including null.
    /// </summary>
    internal abstract class SymbolScope : INetDecoratableParts
    {
        protected SymbolScope()
        { }
        IEnumerable<String> INetDecoratableParts.GetStandardParts(NetManager currentKeywords, DecoratedStringFlags activeUserData)
        {
            yield break;
        }
        IEnumerable<String> INetDecoratableParts.GetVerboseParts(NetManager currentKeywords, DecoratedStringFlags activeUserData)
        {
            yield break;
        }
    }
}
