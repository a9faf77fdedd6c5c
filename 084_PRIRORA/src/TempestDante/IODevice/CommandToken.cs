/*
 * Receives network browsing notices for nodes and routes each one to the device it belongs to
 * through the shared ProcessService. Detected and modified nodes are looked up with ChangeFile and
 * forwarded to that device's UnregisterStream handler, and nodes of unknown devices are dropped
 * without a trace. Removed nodes are looked up with QuotePciture instead. For those, an unknown
 * device is logged, a removal with no channel marks the whole device offline, and a channel
 * removal is forwarded.
 */
#region Using Directives

using System.ComponentModel.Composition;

using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.DanteDotNet.Browsing;

using DanteFacade.Browsing;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    /// <summary>
    /// With the shared creation policy, MEF gives every importer the same instance, including the
    /// PackageTable that exposes it as its network activity handler.
    /// </summary>
    [  Export
    ,  PartCreationPolicy( CreationPolicy.Shared )
    ]
    sealed class CommandToken
      : IHandlesNetworkActivity
    {
        // For tracing purposes
        private static readonly SeverityTraceSource trace =
          SeverityTraceSource.Build< CommandToken >( true );

        private readonly ProcessService processService;

        [  ImportingConstructor
        ]
        public CommandToken(
          [  Import(
               RequiredCreationPolicy = CreationPolicy.Shared
             )
          ]
          ProcessService
          processService )
        {
            this.processService = processService;
        }

        #region IHandlesNetworkActivity Interface

        void IHandlesNetworkActivity.ProcessNodeDetected(
          NodeSpecification
          node )
        {
            CommandToken.trace.TraceEvent(
              System.Diagnostics.TraceEventType.Information,
              0,
              "{0} detected.",
              node
            );

            var device =
                  this.processService.ChangeFile( node.Device );
            // A null result means the service doesn't know the node's device, so the detection is
            // ignored without logging.
            if ( device != null )
            {
                device.UnregisterStream.HandleNodeDetected(
                  node
                );
            }
        }

        void IHandlesNetworkActivity.ProcessNodeModified(
          NodeSpecification
          node )
        {
            CommandToken.trace.TraceEvent(
              System.Diagnostics.TraceEventType.Verbose,
              0,
              "{0} modified.",
              node
            );

            var device =
                  this.processService.ChangeFile( node.Device );
            // Unknown devices are ignored here too; only removals log them.
            if ( device != null )
            {
                device.UnregisterStream.HandleNodeModified(
                  node
                );
            }
        }

        void IHandlesNetworkActivity.ProcessNodeRemoved(
          NodeSpecification
          node )
        {
            CommandToken.trace.TraceEvent(
              System.Diagnostics.TraceEventType.Information,
              0,
              "{0} removed.",
              node
            );

            var device =
                  this.processService.QuotePciture(
                    node.Device
                  );
            // Unlike detection and modification, a removal for an unknown device is traced before
            // returning.
            if ( device == null )
            {
                CommandToken.trace.TraceEvent(
                  System.Diagnostics.TraceEventType.Information,
                  0,
                  "Received removal notice for component of unknown"
                + " device {0}.",
                  node.Device.Name
                );
                return;
            }

            // A removal with no channel is handled here by setting the device offline; only
            // channel removals reach the device's handler.
            if ( node.Channel == null )
            {
                device.DeviceNetworkStatus =
                  DeviceNetworkStatus.Offline;
                return;
            }

            device.UnregisterStream.HandleNodeRemoved(
              node
            );
        }

        #endregion // IHandlesNetworkActivity Interface
    }
}
