/*
 * Abstract INetDecoratableParts that contributes no parts: both explicit iterators end at once and
 * yield empty sequences, whatever manager and flags are passed.
 */
namespace SolraLor
{
    using System.Collections.Generic;
    using PRIRORA.SolraLor;

    internal abstract class DatabaseStreamMethodTree : INetDecoratableParts
    {
        protected DatabaseStreamMethodTree()
        {
        }

        IEnumerable<string> INetDecoratableParts.GetStandardParts(
            NetManager manager,
            DecoratedStringFlags flags)
        {
            // As an iterator, the body runs only on enumeration, and no argument is checked.
            yield break;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(
            NetManager manager,
            DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
