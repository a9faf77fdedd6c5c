/*
 * Starts the Dante environment during server bootstrap. The constructor configures network
 * interfaces, subscribes to interface-change events and makes a first start attempt, and every
 * later interface change retries that attempt. Each attempt holds a lock and does nothing while
 * the NIC specification is still awaited. Otherwise it runs the start sequence once, guarded by
 * isStarted, then splits the queue unless NICs will not configure. StopEnvironment runs the
 * teardown calls and clears the flag so that a later attempt can start again.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class PartitionInvoker : IServerBootstrapComponent
    {
        private readonly TempestDanteEnvironment environment;
        /// <summary>
        /// Set by StartEnvironment and cleared by StopEnvironment, so repeated start attempts after
        /// interface changes skip the start sequence.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Serialises attempts from the constructor and from change events, so two threads cannot
        /// both pass the isStarted check.
        /// </summary>
        private readonly object syncRoot = new object();

        [ImportingConstructor]
        private PartitionInvoker([Import] TempestDanteEnvironment environment)
        {
            TraceConstruction();
            this.environment = environment;
            NicsSelectionInitialiser.Instance.ConfigureNetworkInterfaces();
            // Subscribing before the first attempt means a change raised after this line still
            // triggers a retry.
            DanteAPI.ConfiguredInterfacesChanged += OnConfiguredInterfacesChanged;
            TryStartEnvironment();
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("TempestDante.Construction.Initialiser", SourceLevels.Information);

        public void TraceConstruction() => this.TraceConstructionExtension();

        private void TryStartEnvironment()
        {
            lock (syncRoot)
            {
                if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
                {
                    traceSource.TraceInformation("Still waiting for NIC specification, so cannot start Dante environment.");
                }
                else
                {
                    StartEnvironment();
                    // The environment is started even when NICs will not configure; only the queue
                    // split is skipped.
                    if (NicsSelectionInitialiser.Instance.WillNotConfigure())
                    {
                        traceSource.TraceInformation("NICs will not configure, so not starting browsing.");
                    }
                    else
                    {
                        // This runs on every attempt that gets this far, including ones where
                        // StartEnvironment returned early.
                        environment.SplitQueue();
                    }
                }
            }
        }

        private void RestartEnvironment()
        {
            environment.ChangeWindow();
            StopEnvironment();
        }

        private void StartEnvironment()
        {
            if (isStarted)
            {
                return;
            }
            isStarted = true;
            environment.ProcessTemplate();
            environment.SaveProcess();
            environment.LoadOutline();
            environment.GenerateDeployment();
        }

        private void StopEnvironment()
        {
            environment.BatchBuildActivator();
            environment.FindMenu();
            environment.EnableNode();
            environment.ReduceDomain();
            // The flag is cleared only after all four teardown calls.
            isStarted = false;
        }

        private void OnConfiguredInterfacesChanged(object sender, EventArgs e) => TryStartEnvironment();
    }
}
