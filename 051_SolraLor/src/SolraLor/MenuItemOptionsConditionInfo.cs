/*
 * Abstract base whose explicit INetDecoratableParts members yield no parts, standard or verbose,
 * whatever manager or flags are passed.
 */
using PRIRORA.SolraLor;
using System.Collections.Generic;

namespace SolraLor
{
    internal abstract class MenuItemOptionsConditionInfo : INetDecoratableParts
    {
        protected MenuItemOptionsConditionInfo()
        {
        }

        IEnumerable<string> INetDecoratableParts.GetStandardParts(NetManager netManager, DecoratedStringFlags flags)
        {
            // Iterator with yield break: an empty, never-null sequence.
            yield break;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(NetManager netManager, DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
