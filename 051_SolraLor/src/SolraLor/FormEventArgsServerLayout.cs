/*
 * Starts loading a snapshot by tracing the event at Information level. It then creates a
 * PartitionInvokerServerLayout, which resolves the snapshot's hosts through the imported resolver
 * as it is constructed. That loader pushes the data into the imported services and domain
 * provider, and is then disposed. All three dependencies are MEF field imports, set by the
 * container after construction.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;

using PRIRORA.Severity;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.NetworkInterfaces;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snmp;
using PRIRORA.SolraLor.Sites.Regions;
using PRIRORA.SolraLor.Tagging;


using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    /// <summary>
    /// Shared entry point that loads a snapshot into the live SolraLor managers.
    /// </summary>
    [PartCreationPolicy( CreationPolicy.Shared)]
    [Export]
    sealed class FormEventArgsServerLayout
    {
        [Import]
        private OutlineServiceServerLayout services;
        [Import]
        private PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver;
        [Import]
        private DomainProviderServerLayout domainProvider;

        public bool DeployIcon( PRIRORA.SolraLor.Snapshot snapshot)
        {
            Severity.TemplateCollectionServerLayout.SystemEventTrace.TraceEvent( System.Diagnostics.TraceEventType.Information
                                  , 0
                                  , "SolraLor.Snapshotting: Loading snapshotted SolraLor data."
                                  );

            // Host resolution happens inside the constructor, and the using block disposes the
            // loader even if loading throws.
            using( PartitionInvokerServerLayout loader = new PartitionInvokerServerLayout( snapshot
                                                                        , hostsResolver
                                                                        )
                 )
            {
                loader.UnregisterEmulator( services
                                      , domainProvider
                                      );
            }

            // Every path that does not throw returns true.
            return true;
        }
    }
}
