/*
 * Abstract base that implements INetDecoratableParts explicitly, so the standard and verbose part
 * sequences are reachable only through the interface, and both yield nothing for any manager or
 * flags.
 */
using System.Collections.Generic;

using PRIRORA.SolraLor;


namespace SolraLor
{
    internal abstract class DiskRegistryTree : INetDecoratableParts
    {
        //
        // Constructors
        //
        protected DiskRegistryTree() { }

        // INetDecoratableParts //

        // ReSharper disable once SuggestBaseTypeForParameter
        IEnumerable<string> INetDecoratableParts.GetStandardParts
        ( NetManager manager, DecoratedStringFlags flags )
        { yield break; }

        // ReSharper disable once SuggestBaseTypeForParameter
        IEnumerable<string> INetDecoratableParts.GetVerboseParts
        ( NetManager manager, DecoratedStringFlags flags )
        { yield break; }
    }

}
