/*
 * Supplies one process-wide ConMon Client to the diagnostics commands, borrowed from an existing
 * ConMonClientProvider or, when none exists, created and connected here. Instance builds the
 * single provider lazily on first access, and the Client property then reads from whichever source
 * the constructor chose. ClientAvailable re-raises the external provider's event, so listeners
 * subscribe here without knowing which source is in use.
 */
using System;
using System.Diagnostics;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
    public class DiagnosticClientProvider
    {
        private readonly IProvidesConMonClient clientProvider;
        private readonly Client ownClient;

        private DiagnosticClientProvider()
        {
            clientProvider = ConMonClientProvider.Instance;

            // With an external provider, ownClient stays null and this object only forwards its
            // ClientAvailable events.
            if (clientProvider != null)
            {
                clientProvider.ClientAvailable += HandleClientAvailable;
                return;
            }

            // In this path no handler is attached, so nothing in this class raises ClientAvailable
            // for the locally created client.
            SeverityTraceSource trace = new SeverityTraceSource(@"DanteDotNet.Diagnostics.ConMonClient", SourceLevels.Information);

            using (ClientConfig config = new ClientConfig(@"TestClient", trace))
            {
                config.SetMeteringChannelEnabled(true);
                config.SetSerialChannelEnabled(true);
                config.SetVendorBroadcastChannelEnabled(true);

                ownClient = new Client(config, DapiEnvironmentAccessor.Instance.DapiEnvironment)
                {
                    VendorMessageHandlers = VendorMessageHandlerCollection.Instance
                };

                ownClient.ConnectToServer();
            }
        }

        /// <summary>
        /// Lazy with default settings creates the value thread-safely, so at most one provider, and
        /// so at most one locally created client, exists.
        /// </summary>
        private static readonly Lazy<DiagnosticClientProvider> instance =
            new Lazy<DiagnosticClientProvider>(() => new DiagnosticClientProvider { });

        public static DiagnosticClientProvider Instance => instance.Value;

        public Client Client
        {
            get
            {
                return clientProvider == null
                    ? ownClient
                    : clientProvider.Client;
            }
        }

        public event EventHandler ClientAvailable;

        private void OnClientAvailable()
        {
            ClientAvailable?.Invoke(this, EventArgs.Empty);
        }

        private void HandleClientAvailable(object sender, EventArgs e)
        {
            OnClientAvailable();
        }
    }
}
