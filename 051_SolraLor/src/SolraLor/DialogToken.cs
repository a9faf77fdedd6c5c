/*
 * Gives a base that meets INetDecoratableParts by returning no parts at all, whatever manager and
 * flags are passed.
 */
namespace SolraLor
{
    using PRIRORA.SolraLor;
    using System.Collections.Generic;

    internal abstract class DialogToken : INetDecoratableParts
    {
        protected DialogToken() { }

        /// <summary>
        /// Only reachable through the interface. It produces an empty sequence and ignores both
        /// arguments.
        /// </summary>
        IEnumerable<string> INetDecoratableParts.GetStandardParts(NetManager captionList, DecoratedStringFlags firstQuery)
        {
            yield break;
        }

        IEnumerable<string> INetDecoratableParts.GetVerboseParts(NetManager captionList, DecoratedStringFlags firstQuery)
        {
            yield break;
        }
    }
}
