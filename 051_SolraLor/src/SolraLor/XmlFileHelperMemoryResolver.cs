/*
 * Abstract INetDecoratableParts base whose explicit standard and verbose part getters both return
 * empty sequences.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
namespace SolraLor
{
    internal abstract class XmlFileHelperMemoryResolver : INetDecoratableParts
    {
        IEnumerable<string> INetDecoratableParts.GetStandardParts(NetManager netManager, DecoratedStringFlags flags)
        {
            // yield break turns this method into an iterator, so callers get an empty sequence,
            // never null.
            yield break;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(NetManager netManager, DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
