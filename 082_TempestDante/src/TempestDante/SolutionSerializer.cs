/*
 * Bootstraps the Dante environment as a composed server component once the network interfaces are
 * known. The constructor configures interface selection, subscribes to interface changes and tries
 * to start, and each later change retries the start. A start runs the environment's initialisation
 * steps at most once until deinitialised. Its final step runs only when the interfaces will
 * configure.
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
    /// <inheritdoc />
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class SolutionSerializer : IServerBootstrapComponent
    {
        private readonly TempestDanteEnvironment environment;

        // For ensuring that initialisation is performed only once at a time.
        private readonly object initialisationLock = new object();

        private static readonly SeverityTraceSource tracer = new SeverityTraceSource(
            "TempestDante.Construction.Initialiser",
            SourceLevels.Information
        );

        private bool isInitialised;

        [ImportingConstructor]
        private SolutionSerializer([Import] TempestDanteEnvironment danteEnvironment)
        {
            TraceConstruction();

            environment = danteEnvironment;

            NicsSelectionInitialiser.Instance.ConfigureNetworkInterfaces();

            DanteAPI.ConfiguredInterfacesChanged += OnConfiguredInterfacesChanged;

            // Subscribing before this first attempt lets a later interface change start the
            // environment if the specification is not available yet.
            TryStart();
        }

        /// <see cref="IServerBootstrapComponent.TraceConstruction"/>
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        private void TryStart()
        {
            // The lock stops the constructor's call and event-driven calls from running the checks
            // and initialisation at the same time.
            lock (initialisationLock)
            {
                if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
                {
                    tracer.TraceInformation("Still waiting for NIC specification, so cannot start Dante environment.");

                    return;
                }

                // Initialisation runs even when the interfaces will not configure; in that case
                // only the final ReplaceDisk step is skipped.
                Initialise();

                if (NicsSelectionInitialiser.Instance.WillNotConfigure())
                {
                    tracer.TraceInformation("NICs will not configure, so not starting browsing.");

                    return;
                }

                environment.ReplaceDisk();
            }
        }

        private void Shutdown()
        {
            environment.InsertReference();

            Deinitialise();
        }

        private void Initialise()
        {
            // The flag makes repeated TryStart calls, one per interface change, skip these steps
            // after the first run.
            if (isInitialised) return;

            isInitialised = true;

            environment.FreePartition();

            environment.CopyTemplate();

            environment.ReplaceGroup();

            environment.NavigateContext();
        }

        private void Deinitialise()
        {
            environment.UnregisterPciture();

            environment.SplitReference();

            environment.EnableAspect();

            environment.PublishOutline();

            // Clearing the flag last lets a following Initialise run all its steps again.
            isInitialised = false;
        }

        private void OnConfiguredInterfacesChanged(object sender, EventArgs e)
        {
            this.TryStart();
        }
    }
}
