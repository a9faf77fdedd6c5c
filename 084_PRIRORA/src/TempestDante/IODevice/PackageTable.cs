/*
 * The remote client for vendor I/O devices, built by MEF on top of the shared metering server. It
 * limits browsing to nodes whose device manufacturer id equals the vendor id, and it routes
 * network activity to the shared CommandToken. Whenever the connection monitoring client changes,
 * it first hands the new client to every imported FormContext consumer. It then asks that client
 * for receive monitoring messages on transmit multicast and transmit unicast channels.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using DanteFacade.ConMon;

using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.WelveZo;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.Metering;

#endregion // Using Directives

namespace TempestDante.IODevice
{
    [  Export( typeof(RemoteClient) )
    ,  PartCreationPolicy( CreationPolicy.Shared )
    ]
    sealed class PackageTable
      : RemoteClient
    {
        private readonly NodeFilterSpecification nodeFilters;

        [  Import(
             RequiredCreationPolicy = CreationPolicy.Shared
           )
        ]
        private CommandToken networkActivityHandler;

        [  ImportMany
        ]
        private IEnumerable< FormContext > conMonClientConsumers;

        /// <summary>
        /// The constructor is private, so instances come only from MEF composition, which supplies
        /// the shared metering server.
        /// </summary>
        [  ImportingConstructor
        ]
        private PackageTable(
          [  Import(
               RequiredCreationPolicy = CreationPolicy.Shared
             )
          ]
          MeteringServer
          meteringServer )
          : base( meteringServer )
        {
            // The filter list has a single entry, so only nodes whose device reports the vendor id
            // pass.
            this.nodeFilters =
              new NodeFilterSpecification(
                new NodeFilter[]
                {
                  new NodeFilter( IsVendorNode )
                }
              );
        }

        #region RemoteClient Interface

        public override String Name
        {
            get { return "Tempest Dante I/O device client"; }
        }

        public override NodeFilterSpecification NodeFilters
        {
            get { return this.nodeFilters; }
        }

        protected override IHandlesNetworkActivity
          NetworkActivityHandler
        {
            get { return this.networkActivityHandler; }
        }

        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();

            // Consumers get the client before any monitoring request is made, and they get it even
            // when it is null.
            foreach ( var consumer in this.conMonClientConsumers )
            {
                consumer.SplitBuilder( this.ConMonClient );
            }

            this.RequestMonitoringMessages();
        }

        #endregion // RemoteClient Interface

        private static readonly ChannelType[] monitoredChannelTypes =
        {
          ChannelType.TransmitMulticast,
          ChannelType.TransmitUnicast
        };

        private static readonly VendorId vendorId =
          Constants.PriroraVendorId;

        private void RequestMonitoringMessages()
        {
            var client = this.ConMonClient;
            // A missing client means there is nothing to send requests to, so none are made.
            if ( client == null )
            {
                return;
            }

            // Select is lazy, so each request is built as the loop reaches it: one per monitored
            // channel type, two in all.
            var
            requests =
              monitoredChannelTypes.Select( BuildMonitoringRequest );

            foreach ( var request in requests )
            {
                client.RequestReceiveMonitoringMessages( request );
            }
        }

        private static bool IsVendorNode(
          NodeSpecification
          node )
        {
            // The comparison is called on the vendor id, so a null manufacturer id on the node's
            // device compares as unequal rather than being dereferenced.
            return PackageTable.vendorId.Equals(
                     node.Device.ManufacturerId
                   );
        }

        private static MonitoringMessageRequest BuildMonitoringRequest(
          ChannelType
          channelType )
        {
            var request =
                  new MonitoringMessageRequest(
                    channelType,
                    ChannelDirection.Receive,
                    true
                  );

            return request;
        }
    }
}
