/*
 * Gives derived classes an empty implementation of the decoratable-parts interface, so neither the
 * standard nor the verbose lookup ever yields a part.
 */
using System.Collections.Generic;
namespace PRIRORA.SolraLor
{
    internal abstract class BuilderTypeDatabaseEditor : INetDecoratableParts
    {
        protected BuilderTypeDatabaseEditor()
        {
        }
        IEnumerable<string> INetDecoratableParts.GetStandardParts(
          NetManager outputID,
          DecoratedStringFlags firstLog)
        {
            // As an iterator this returns an empty sequence without touching its arguments, and
            // nothing runs until it is enumerated.
            yield break;
        }
        IEnumerable<string> INetDecoratableParts.GetVerboseParts(
          NetManager outputID,
          DecoratedStringFlags firstLog)
        {
            // Same as the standard parts: enumerating it ends at once with no items.
            yield break;
        }
    }
}
