using PRIRORA.SolraLor;
using System.Collections.Generic;

namespace SolraLor
{
    /// <summary>
    /// A base class for INetDecoratableParts implementers.
    /// </summary>
    internal abstract class QueueOptions: INetDecoratableParts
    {
        /// <summary>
        /// Ctor
        /// </summary>
        protected QueueOptions () { }

        /// <summary>
        /// Never used for this component.
        /// </summary>
        /// <param name="manager">unused</param>
        /// <param name="flags">unused</param>
        /// <returns>empty enumerator</returns>
        IEnumerable <string> INetDecoratableParts.GetStandardParts (NetManager manager, DecoratedStringFlags flags)
        {
            // A new empty array is returned on each call, so callers always get an empty sequence,
            // never null.
            return new string [0] ;
        }

        /// <summary>
        /// Never used for this component.
        /// </summary>
        /// <param name="manager">unused</param>
        /// <param name="flags">unused</param>
        /// <returns>empty enumerator</returns>
        IEnumerable <string> INetDecoratableParts.GetVerboseParts (NetManager manager, DecoratedStringFlags flags)
        {
            // Same contract as the standard parts: always empty and never null, whatever manager
            // or flags are passed.
            return new string [0] ;
        }
    }
}
