/*
 * Loads a snapshot into the running managers by wrapping it in a MemoryHelperRegistryTree, running
 * its load sequence and disposing it. The method returns true whenever it completes, and failures
 * surface as exceptions.
 */
namespace SolraLor
{
    using Snapshotting;
    using Domains;


    using System.ComponentModel.Composition;


    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FormStreamRegistryTree
    {
        [Import]
        PaneProviderRegistryTree managers;

        [Import]
        HostsResolver hostsResolver;

        [Import]
        DeviceSetRegistryTree hostUpdater;

        public bool JoinAspect(Snapshot snapshot)
        {
            Severity.OutlineConverterRegistryTree.SystemEventTrace.TraceInformation(
                "SolraLor.{0}: Loading snapshotted SolraLor data.",
                nameof(Snapshotting));

            using (var helper = new MemoryHelperRegistryTree(
                snapshot, hostsResolver))
            {
                helper.NavigateBookmarkAndTestStream
                    (managers, hostUpdater);
            }

            return true;
        }
    }
}
