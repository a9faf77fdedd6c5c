/*
 * Wraps a ConMon ManagerClient for short blocking queries. Connect starts the shared Dante runtime
 * and connects the client. It then polls first for client readiness and then for valid system
 * options and state, each with its own timeout. Only after Connect returns true may the client be
 * used, as GetConfiguredInterfaces and subclasses do. Disposing the query disposes the client.
 */
namespace TempestDante
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using DanteFacade.ConMon;
    using PRIRORA.DanteDotNet;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using Environment = System.Environment;

    internal class CmmQuery : DisposableObject
    {
        private readonly ManagerClient managerClient;

        public CmmQuery(
            DanteFacade.DapiEnvironment environment,
            string clientName)
        {
            PriroraAssert.Assert(clientName != null);
            PriroraAssert.Assert(environment != null);

            managerClient = new ManagerClient(
                environment,
                CmmTrace,
                clientName);
        }

        /// <summary>
        /// This timeout applies separately to each wait, so Connect can block for two of these
        /// periods plus sleep overshoot.
        /// </summary>
        public static readonly int TimeoutMilliseconds = 5000;

        protected static readonly SeverityTraceSource CmmTrace =
            new SeverityTraceSource(
                "TempestDante.NetworkConfig.CmmQuery",
                SourceLevels.Information);

        protected ManagerClient Client
        {
            get { return managerClient; }
        }

        public PerNetworkResources<ManagerInterface> GetConfiguredInterfaces()
        {
            if (!Connect())
            {
                return null;
            }

            // TakeWhile stops at the first unnamed entry, so interfaces after it are ignored even
            // if named: eth0, empty, eth1 yields only eth0.
            return PerNetworkResources<ManagerInterface>.BuildFrom(
                managerClient.ConfiguredInterfaces.TakeWhile(networkInterface => !string.IsNullOrEmpty(networkInterface.Name)));
        }

        protected bool Connect()
        {
            PriroraAssert.Assert(managerClient != null);

            // The runtime is started before connecting. A failed wait still leaves the runtime
            // started and the client connected.
            DanteRuntimeAccessor.Instance.DanteRuntime.Start();
            managerClient.ClientConnect();

            if (!WaitForClientReady()) return false;
            if (!WaitForSystemReady()) return false;

            return true;
        }

        /// <summary>
        /// Readiness is checked before each one-second sleep and elapsed time after it. If the
        /// client never becomes ready, the loop ends after about six sleeps, once more than 5000 ms
        /// have passed. A client that is already ready returns at once without sleeping.
        /// </summary>
        private bool WaitForClientReady()
        {
            PriroraAssert.Assert(managerClient != null);
            var startTicks = Environment.TickCount;

            while (!managerClient.IsReady)
            {
                CmmTrace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Waiting for ConMon Manager Client to be ready...");

                Thread.Sleep(1000);

                if (Environment.TickCount - startTicks > TimeoutMilliseconds)
                {
                    CmmTrace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to configure ConMon Manager Client in time.");

                    return false;
                }
            }

            CmmTrace.TraceEvent(
                TraceEventType.Verbose,
                0,
                "ConMon Manager Client connected...");

            return true;
        }

        private bool WaitForSystemReady()
        {
            var startTicks = Environment.TickCount;

            // Both flags must be valid, and the same sleep-then-check timing as the client wait
            // applies.
            while (!managerClient.SystemOptionsValid || !managerClient.SystemStateValid)
            {
                CmmTrace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Waiting for ConMon Manager System to be ready...");

                Thread.Sleep(1000);
                if (Environment.TickCount - startTicks > TimeoutMilliseconds)
                {
                    CmmTrace.TraceEvent(
                        TraceEventType.Error,
                        0,
                        "Failed to configure ConMon Manager System in time.");

                    return false;
                }
            }

            CmmTrace.TraceEvent(
                TraceEventType.Information,
                0,
                "ConMon Manager System now ready...");

            return true;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The finally lets the base class finish disposal even if disposing the client throws.
            // The client is only disposed on the managed path.
            try
            {
                if (canDisposeManagedResources)
                {
                    managerClient.Dispose();
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
