/*
 * Abstract IGeneratesIntUids base whose explicitly implemented GenerateNext throws
 * NotSupportedException whatever usedIds holds, including null. It can be called only through the
 * interface.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.SolraLor;
    using PRIRORA.NetworkTypes;

    internal abstract class TreeNodeServicePluginEventArgs : IGeneratesIntUids
    {
        protected TreeNodeServicePluginEventArgs()
        {
        }

        int IGeneratesIntUids.GenerateNext(System.Collections.Generic.HashSet<int> usedIds)
        {
            throw new NotSupportedException();
        }
    }
}
