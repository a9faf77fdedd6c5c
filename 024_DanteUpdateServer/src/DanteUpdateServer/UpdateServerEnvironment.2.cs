using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using PRIRORA.UtilsLib;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace DanteUpdateServer
{
    /// <summary>
    /// Environment used by the SERIAL Update Server process.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Fulfills <see cref="IProvidesConMonClient"/> so that other modules can import <see cref="Client"/>
    /// for injection purposes easily, and adds notification via <see cref="ClientAvailable"/>.
    /// </para>
    /// <para>
    /// Receives notification when the Dante ConMon client becomes available and
    /// provides metering filter so that only SERIAL Update enabled devices are discovered.
    /// </para>
    /// </remarks>
    [Export(typeof(IProvidesConMonClient))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(TempestDanteEnvironment))]
    internal sealed class UpdateServerEnvironment : TempestDanteEnvironment, IProvidesConMonClient
    {
        readonly IRequiresConMonClient[] clientRequirers;

        public override string Name => "Dante update server";




        /// <summary>
        /// Private constructor for MEF.
        /// </summary>
        /// <param name="clientRequirers">
        /// Collection of <see cref="IRequiresConMonClient"/> components that need <see cref="Client"/>.
        /// </param>
        [ImportingConstructor]
        private UpdateServerEnvironment([ImportMany] IEnumerable<IRequiresConMonClient> clientRequirers) : base(null)
        {
            // The imports are copied to an array once so later client changes reach the same set
            // of requirers.
            this.clientRequirers = clientRequirers.ToArray();
        }



        private NodeFilterSpecification nodeFilters;
        /// <summary>
        /// The filter specification is built on first use and then cached for the life of the
        /// environment.
        /// </summary>
        public override NodeFilterSpecification NodeFilters => nodeFilters ??
            (nodeFilters = NodeFilterProvidersImporter.Instance.BuildFilterSpecification());

        protected override IHandlesNetworkActivity NetworkActivityHandler => Singleton
            <NetworkActivityHandler>.Instance;



        /// <summary>
        /// Reports that new client is available for import on components that require this.
        /// </summary>
        /// <remarks>
        /// ALWAYS required after client is set.
        /// </remarks>
        protected override void HandleConMonClientChanged()
        {
            base.HandleConMonClientChanged();

            // RequestSerialMonitoring uses DanteAPI.ConMonClient directly, so it runs only when
            // a client exists.
            if (DanteAPI.ConMonClient != null)
            {
                RequestSerialMonitoring();
            }

            // Every requirer is given the client, even a null one, so they drop a stale client;
            // ClientAvailable is raised only when a client exists.
            foreach (IRequiresConMonClient requiredSetter in clientRequirers)
            {
                requiredSetter.SetConMonClient(DanteAPI.ConMonClient);
            }

            if (DanteAPI.ConMonClient != null)
            {
                OnClientAvailable();
            }
        }



        private void RequestSerialMonitoring()
        {
            // Asks for incoming serial channel monitoring messages and subscribes globally to
            // serial channels, so serial data from any device arrives.
            DanteAPI.ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(
                new MonitoringMessageRequest(ChannelType.Serial, ChannelDirection.Inbound, true));
            DanteAPI.ConMonClient.GlobalChannelSubscriber.GlobalSubscribe(
                new GlobalSubscriptionRequest(ChannelType.Serial));
        }



        Client IProvidesConMonClient.Client => DanteAPI.ConMonClient;

        public event EventHandler ClientAvailable;

        private void OnClientAvailable()
        {
            ClientAvailable?.Invoke(this, EventArgs.Empty);
        }

        bool IProvidesConMonClient.ClientIsAvailable => DanteAPI.ConMonClientExists;
    }
}
