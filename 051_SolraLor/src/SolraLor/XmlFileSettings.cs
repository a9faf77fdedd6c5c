/*
 * Abstract INetDecoratableParts base whose explicit standard and verbose part methods both yield
 * empty sequences, ignoring the network manager and flags.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class XmlFileSettings : INetDecoratableParts
    {
        IEnumerable<string> INetDecoratableParts.GetStandardParts(IManagesNetwork netManager, DecoratedStringFlags flags)
        {
            yield break;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(IManagesNetwork netManager, DecoratedStringFlags flags)
        {
            yield break;
        }
    }
}
