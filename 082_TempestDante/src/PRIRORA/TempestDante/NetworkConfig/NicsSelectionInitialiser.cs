using System;
using System.Diagnostics;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.Severity;

namespace PRIRORA.TempestDante.NetworkConfig
{
    /// <summary>
    /// Chooses the network interfaces Dante uses, trying the registered provider's configuration
    /// modes in its order of priority, and tells when the chosen interfaces change.
    /// </summary>
    public sealed class NicsSelectionInitialiser : IProvidesConfiguredInterfaces
    {
        private static readonly NicsSelectionInitialiser instance = new NicsSelectionInitialiser();

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
            "TempestDante.NetworkConfig.NicsSelectionInitialiser", SourceLevels.Information);

        private readonly object syncLock = new object();

        public static NicsSelectionInitialiser Instance => instance;

        public ConfigurationMode? InitialisationMode { get; private set; }

        public PerNetworkResources<ManagerInterface> ConfiguredInterfaces { get; private set; }

        public event EventHandler ConfiguredInterfacesChanged;

        /// <summary>
        /// Takes the first mode that succeeds; ToSpecification waits for the provider's
        /// specification when it is not ready yet.
        /// </summary>
        public void ConfigureNetworkInterfaces()
        {
            var provider = NicsSpecificationProvider.Instance.Provider;
            if (provider == null)
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "No NICs specification provider registered; Dante uses the default interfaces.");
                SetConfiguration(ConfigurationMode.CmmDefaults, null);
                return;
            }

            foreach (var mode in provider.ConfigurationModesInPriorityOrder)
            {
                switch (mode)
                {
                    case ConfigurationMode.None:
                    case ConfigurationMode.CmmDefaults:
                        SetConfiguration(mode, null);
                        return;

                    case ConfigurationMode.StandardConfigFile:
                        var fromFile = global::TempestDante.NetworkInterfaceSettings.LoadNicsSpecification();
                        if (fromFile != null && Configure(mode, fromFile)) return;
                        break;

                    case ConfigurationMode.ToSpecification:
                        bool isReady;
                        var specification = provider.GetSpecification(out isReady);
                        if (!isReady)
                        {
                            lock (syncLock) InitialisationMode = mode;
                            provider.SpecificationBecameReady -= OnSpecificationBecameReady;
                            provider.SpecificationBecameReady += OnSpecificationBecameReady;
                            return;
                        }
                        if (specification != null && Configure(mode, specification)) return;
                        break;
                }
            }

            Trace.TraceEvent(TraceEventType.Warning, 0, "No configuration mode succeeded; Dante uses the default interfaces.");
            SetConfiguration(ConfigurationMode.CmmDefaults, null);
        }

        private void OnSpecificationBecameReady(object sender, EventArgs e)
        {
            ((IProvidesNicsSpecification)sender).SpecificationBecameReady -= OnSpecificationBecameReady;
            ConfigureNetworkInterfaces();
        }

        private bool Configure(ConfigurationMode mode, NicsSpecification specification)
        {
            using (var configurator = new global::TempestDante.CmmNicConfigurator(DapiEnvironmentAccessor.Instance.DapiEnvironment))
            {
                var interfaces = configurator.ConfigureInterfaces(specification);
                if (interfaces == null) return false;
                SetConfiguration(mode, interfaces);
                return true;
            }
        }

        private void SetConfiguration(ConfigurationMode mode, PerNetworkResources<ManagerInterface> interfaces)
        {
            lock (syncLock)
            {
                InitialisationMode = mode;
                ConfiguredInterfaces = interfaces;
                DanteAPI.NetworkInterfaceIndices = interfaces?.Select(kvp => kvp.Value.Index).ToArray();
            }
            Trace.TraceInformation("Network interfaces configured by {0}.", mode);
            ConfiguredInterfacesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
