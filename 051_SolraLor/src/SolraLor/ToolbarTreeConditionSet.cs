/*
 * Implements INetDecoratableParts explicitly with both part lists empty. Each iterator yields
 * nothing for any manager and flags, so callers going through the interface receive empty
 * sequences.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using System.Collections.Generic;
    using PRIRORA.NetworkTypes;
    
    
    internal abstract class ToolbarTreeConditionSet : INetDecoratableParts
    {
        
        protected ToolbarTreeConditionSet()
        {
        }
        
        IEnumerable<string> INetDecoratableParts.GetStandardParts(NetManager manager, DecoratedStringFlags flags)
        {
            yield break;
        }
        
        IEnumerable<string> INetDecoratableParts.GetVerboseParts(NetManager manager, DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
