/*
 * Owns one routing Processor and keeps its network interfaces in step with the NIC selection
 * singleton. The constructor subscribes to the selection's change event and then applies the
 * current state at once, so a selection made before construction is not missed. Each apply reads
 * the selection through GetConfiguredInterfaceIndices, which decides whether the processor should
 * be touched at all and, if so, which interface indices to hand it. A null result with the apply
 * flag set means defaults.
 */
namespace PRIRORA.TempestDante.Routing
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using DanteDotNet;
    using NetworkConfig;
    using PRIRORA.DanteDotNet.Routing;
    using UtilsLib;

    public sealed class ProcessorProvider : IProvidesProcessor
    {
        /// <summary>
        /// The field initialiser runs before the constructor body, so the processor exists before
        /// the change handler is attached.
        /// </summary>
        private readonly Processor processor = CreateProcessor(DapiEnvironmentAccessor.Instance.DapiEnvironment);

        public ProcessorProvider()
        {
            new global::TempestDante.CommandSettings(processor.GetDanteSubscriptions);

            NicsSelectionInitialiser.Instance.ConfiguredInterfacesChanged += OnConfiguredInterfacesChanged;
            ApplyNetworkInterfaces();
        }

        /// <summary>
        /// There are three outcomes. Mode None, or waiting for a specification, gives shouldApply
        /// false. Otherwise shouldApply is true and the result is either the selected interfaces'
        /// indices, in the selection's enumeration order, or null when nothing was selected.
        /// </summary>
        private static PerNetworkResources<int> GetConfiguredInterfaceIndices(out bool shouldApply)
        {
            if (NicsSelectionInitialiser.Instance.DoNotConfigure())
            {
                DiagnosticResources.Trace.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "TempestDante.Routing: routing will not be undertaken.");

                shouldApply = false;

                return null;
            }

            if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
            {
                DiagnosticResources.Trace.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "TempestDante.Routing: routing will not be undertaken yet.");

                shouldApply = false;

                return null;
            }

            shouldApply = true;

            var configuredInterfaces = NicsSelectionInitialiser.Instance.ConfiguredInterfaces;

            if (configuredInterfaces != null)
            {
                var interfaces = configuredInterfaces.Select(pair => pair.Value).ToArray();

                DiagnosticResources.Trace.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "TempestDante.Routing: routing will use {0}.",
                    interfaces.Select(networkInterface => networkInterface.Name).AsString(false, true, " "));

                return PerNetworkResources<int>.BuildFrom(interfaces.Select(networkInterface => networkInterface.Index));
            }

            DiagnosticResources.Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "TempestDante.Routing: explicit network interface configuration has not been carried out; routing will use defaults.");

            return null;
        }

        private static Processor CreateProcessor(DapiEnvironment environment)
        {
            return new Processor(environment, DiagnosticResources.Trace);
        }

        private void OnConfiguredInterfacesChanged(object sender, EventArgs e)
        {
            ApplyNetworkInterfaces();
        }

        private void ApplyNetworkInterfaces()
        {
            bool shouldApply;
            var interfaceIndices = GetConfiguredInterfaceIndices(out shouldApply);

            if (shouldApply)
            {
                // This is reached with null indices when no explicit selection exists, and the
                // processor is given that null as it is.
                processor.SetNetworkInterfaces(interfaceIndices);
            }
        }

        public Processor Processor
        {
            get { return processor; }
        }
    }
}
