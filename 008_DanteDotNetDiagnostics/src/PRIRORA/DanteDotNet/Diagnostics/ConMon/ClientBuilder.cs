namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
    using System.ComponentModel.Composition;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.Severity;

    /// <summary>
    /// Shared, so every importer uses the single client and the message handlers attached to it.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]

    // Export as shared instance so that this can be imported into multiple places in the program.
    [Export]
    public class ClientBuilder
    {
        /// <summary>
        /// Static, so all builders log under one trace source name.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            "DanteDotNet.Diagnostics.ConMonClient",
            true);

        [ImportingConstructor]

        // This object sits around for the entire run of this program.
        // Consequently, it can own its own (constant) IEnvironment copy, which doesn't get replaced.
        public ClientBuilder(
            [Import(RequiredCreationPolicy = CreationPolicy.Shared)] EnvironmentAccessor environmentAccessor,
            [Import(RequiredCreationPolicy = CreationPolicy.Shared)] VendorMessageHandlerCollection
                vendorMessageHandlerCollection)
        {
            // The config is disposed when the using block ends; the client is created and set to
            // connect automatically while it is still valid.
            using (ClientConfig config = new ClientConfig("TestClient"))
            {
                // The metering, serial and vendor broadcast channels are switched on before the
                // client is created from this config.
                config.SetMeteringChannelEnabled(true);
                config.SetSerialChannelEnabled(true);
                config.SetVendorBroadcastChannelEnabled(true);
                Client = new Client(config, environmentAccessor.Environment, vendorMessageHandlerCollection, traceSource);
                Client.AutoConnectToServer();
            }
        }

        public Client Client { get; private set; }

        /// <summary>
        /// Disposes the client from the finalizer, because the class has no Dispose method of its
        /// own.
        /// </summary>
        ~ClientBuilder()
        {
            Client client = Client;
            // The check covers a constructor that threw before Client was assigned.
            if (client != null)
            {
                client.Dispose();
            }
        }
    }
}
