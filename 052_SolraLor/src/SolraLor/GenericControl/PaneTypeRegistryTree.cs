/*
 * Extends ConditionCollectionRegistryTree with a read-only urlList value, a method taking one
 * urlList, and one taking an urlList callback.
 */
using System;

namespace SolraLor.GenericControl {
    public interface PaneTypeRegistryTree<urlList>: ConditionCollectionRegistryTree {
        urlList AddAssembly { get; }
        void ProcessForm(urlList request);
        void BatchBuildDomain(Action<urlList> action);
    }
}
