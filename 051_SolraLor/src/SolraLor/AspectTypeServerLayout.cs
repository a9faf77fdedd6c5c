/*
 * Supplies an abstract base that implements the decoratable-parts interface explicitly, returning
 * an empty sequence for both standard and verbose parts whatever manager or flags are passed.
 */
namespace SolraLor
{
    using System.Collections.Generic;

    internal abstract class AspectTypeServerLayout : PRIRORA.SolraLor.INetDecoratableParts
    {
        protected AspectTypeServerLayout()
        {
        }

        IEnumerable<string> PRIRORA.SolraLor.INetDecoratableParts.GetStandardParts(PRIRORA.SolraLor.NetManager manager, PRIRORA.SolraLor.DecoratedStringFlags flags)
        {
            yield break;
        }

        IEnumerable<string> PRIRORA.SolraLor.INetDecoratableParts.GetVerboseParts(PRIRORA.SolraLor.NetManager manager, PRIRORA.SolraLor.DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
