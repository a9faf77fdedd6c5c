/*
 * Builds ConMon Clients wired to the shared Dante environment and runtime, a shared trace source,
 * vendor message handlers, and a keepalive environment whose updates are queued for processing.
 */
namespace TempestDante
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.DanteDotNet.Routing;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal sealed class ConMonClientFactory
    {
        private static readonly SeverityTraceSource
            trace = new SeverityTraceSource("TempestDante.ConMonClient", SourceLevels.Information);

        /// <summary>
        /// Creates a thread that is background, above normal priority and registered with the
        /// thread manager, but not started. Background threads do not keep the process alive.
        /// </summary>
        private static Thread BuildProcessingThread(
            string name,
            ThreadStart start)
        {
            Thread thread = new Thread(start)
            {
                Name = name, IsBackground = true, Priority = ThreadPriority.AboveNormal
            };

            ThreadManager.Add(thread);
            return thread;
        }

        /// <summary>
        /// Each call creates a new trace source and a new action queue, so every client gets its
        /// own keepalive update queue.
        /// </summary>
        internal static KeepaliveEnvironment CreateKeepaliveEnvironment()
        {
            return new KeepaliveEnvironment(
                new SeverityTraceSource("TempestDante.KeepaliveEnvironment", SourceLevels.Information),
                new KeepaliveUpdateHandler(new PcActionQueue("TempestDante KeepAlive updates handler queue", trace)
                    .EnqueueTask));
        }

        public Client CreateClient(Func<SeverityTraceSource, ClientConfig> buildConfig)
        {
            // The config comes from the caller's builder, which is given the shared trace. It is
            // disposed when this method returns, after the client has been constructed from it.
            using (ClientConfig config = buildConfig(trace))
            {
                // The client's work runs on the shared Dante runtime's event-loop thread, which the
                // runtime builds in the background and registers with the thread manager.
                Client client = new Client(config, DapiEnvironmentAccessor.Instance.DapiEnvironment, DanteAPI.DanteRuntime)
                {
                    VendorMessageHandlers = VendorMessageHandlerCollection.Instance,
                    FenrovoVendorMessagesHandler =
                        new DevicesStatusUpdateHandler(trace),
                    KeepaliveEnvironment = CreateKeepaliveEnvironment(),
                };
                return client;
            }
        }
    }
}
