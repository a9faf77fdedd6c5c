/*
 * Exported server bootstrap component that starts the Dante environment once NIC configuration
 * allows it. Construction configures network interfaces, subscribes to interface-change
 * notifications, then tries to start straight away, and each later change retries. TryStart runs
 * under a lock and does nothing while the NIC specification is pending. Otherwise it starts the
 * environment once per stop, then starts browsing unless the NIC selection says not to configure.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante
{
    [Export(typeof(IServerBootstrapComponent))]
    [UsedImplicitly]
    internal sealed class DanteBootstrapComponent : IServerBootstrapComponent
    {
        private readonly TempestDanteEnvironment environment;
        /// <summary>
        /// Lets repeated TryStart calls start the environment only once; StopEnvironment clears it
        /// so a later start can run again.
        /// </summary>
        private bool isStarted;
        [NotNull] private readonly object syncLock = new object();

        [ImportingConstructor]
        private DanteBootstrapComponent([Import] TempestDanteEnvironment danteEnvironment)
        {
            TraceConstruction();
            environment = danteEnvironment;
            NicsSelectionInitialiser.Instance.ConfigureNetworkInterfaces();

            // Every change notification reruns TryStart, so a start skipped while waiting for the
            // specification is retried here.
            NicsSelectionInitialiser.Instance.ConfiguredInterfacesChanged += OnConfiguredInterfacesChanged;

            TryStart();
        }

        [NotNull] private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
            "TempestDante.Construction.Initialiser", SourceLevels.Information);

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        private void TryStart()
        {
            lock (syncLock)
            {
                // Returning here leaves isStarted false, so a later interface-change event can
                // still start the environment.
                if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
                {
                    Trace.TraceInformation("Still waiting for NIC specification, so cannot start Dante environment.");
                    return;
                }

                StartEnvironment();

                // The environment has already been started at this point; only browsing is
                // skipped.
                if (NicsSelectionInitialiser.Instance.DoNotConfigure())
                {
                    Trace.TraceInformation("NICs will not configure, so not starting browsing.");
                    return;
                }

                // This runs on every TryStart that gets this far, including repeats after the
                // environment is already running.
                environment.StartBrowsing();
            }
        }

        private void Shutdown()
        {
            environment.StopBrowsing();
            StopEnvironment();
        }

        private void StartEnvironment()
        {
            if (isStarted) { return; }

            isStarted = true;
            environment.Start();
        }

        private void StopEnvironment()
        {
            environment.Stop();
            isStarted = false;
        }

        private void OnConfiguredInterfacesChanged(object sender, EventArgs e)
        {
            TryStart();
        }
    }
}
