using System;
using DanteFacade.Browsing;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// A test a browsed network node must pass for an environment to handle it.
    /// </summary>
    public sealed class NodeFilter
    {
        public NodeFilter(Func<NetworkNode, bool> predicate)
        {
            Predicate = predicate;
        }

        public Func<NetworkNode, bool> Predicate { get; }
    }

    /// <summary>
    /// The filters of an environment: a node is handled when any of them passes it.
    /// </summary>
    public sealed class NodeFilterSpecification
    {
        public NodeFilterSpecification(params NodeFilter[] filters)
        {
            Filters = filters;
        }

        public NodeFilter[] Filters { get; }
    }
}
