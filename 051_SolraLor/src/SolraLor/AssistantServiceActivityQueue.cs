/*
 * Abstract base that declares the int-uid generator interface but refuses to generate: the
 * explicit GenerateNext, reachable only through IGeneratesIntUids, always throws
 * NotSupportedException.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;

    internal abstract class AssistantServiceActivityQueue : IGeneratesIntUids
    {
        protected AssistantServiceActivityQueue()
        {
        }

        #region IGeneratesIntUids Members
        int IGeneratesIntUids.GenerateNext(System.Collections.Generic.HashSet<int> queryHeader)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
