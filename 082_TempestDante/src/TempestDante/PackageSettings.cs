/*
 * Starts browsing when its imports are satisfied and again on each change of configured
 * interfaces. Each start resolves the environments once, then asks NicsSelectionInitialiser which
 * interface indices to use. If it gets indices, it replaces the browsing monitor and passes the
 * same indices to ServiceDiscoveryManager. CopyPciture reverses this: it closes the monitor, stops
 * the discovery browse timer, calls ViewDeployment on each environment, and clears the flag so the
 * next start resolves them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.NetworkConfig;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;

namespace TempestDante
{
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class PackageSettings : IPartImportsSatisfiedNotification, IServerBootstrapComponent
    {
        [ImportingConstructor]
        private PackageSettings([ImportMany] IEnumerable<TempestDanteEnvironment> handles)
        {
            TraceConstruction();
            _activators = handles.ToArray();
            // Because of this subscription, every later interface change runs ActivateSolution,
            // which may swap in a new monitor.
            NicsSelectionInitialiser.Instance.ConfiguredInterfacesChanged += HandleNetworkChanged;
        }

        private static readonly SeverityTraceSource
            Severity = new SeverityTraceSource(
                $"{nameof(TempestDante)}.Construction.Initialiser", SourceLevels.Information);
        #region IServerBootstrapComponent

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        #endregion

        #region IPartImportsSatisfiedNotification

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            ActivateSolution();
        }

        #endregion

        private void HandleNetworkChanged(object appPath, EventArgs args)
        {
            ActivateSolution();
        }

        /// <summary>
        /// Returns null when configuration is disabled, when the specification is still pending, or
        /// when no interfaces were set explicitly, and traces each case at its own level.
        /// ActivateSolution reads null as leaving browsing as it is. Otherwise it returns the Index
        /// of each configured interface in enumeration order.
        /// </summary>
        private int[] GetNetworkIndices()
        {
            if (NicsSelectionInitialiser.Instance.DoNotConfigure())
            {
                Severity.TraceEvent(TraceEventType.Warning, 0,
                    $"{nameof(TempestDante)}.Browsing: browsing will not be undertaken.");
                return null;
            }
            if (NicsSelectionInitialiser.Instance.IsStillWaitingForSpecification())
            {
                Severity.TraceEvent(TraceEventType.Information, 0,
                    $"{nameof(TempestDante)}.Browsing: browsing can not be undertaken yet.");
                return null;
            }
            var configuredInterfaces = NicsSelectionInitialiser.Instance.ConfiguredInterfaces;
            if (configuredInterfaces != null)
            {
                var interfaces = configuredInterfaces.Select(kvp => kvp.Value).ToArray();

                // The doubled braces stay as a literal {0} after interpolation, and TraceEvent
                // fills it with the interface names joined by spaces.
                Severity.TraceEvent(TraceEventType.Information, 0,
                    $"{nameof(TempestDante)}.Browsing: browsing will use {{0}}.",
                    interfaces.Select(ni => ni.Name).AsString(false, true, " "));

                return interfaces.Select(ni => ni.Index).ToArray();
            }

            Severity.TraceEvent(TraceEventType.Information, 0,
                $"{nameof(TempestDante)}.Browsing: explicit network interface configuration has not been carried out; browsing will use defaults.");

            return null;
        }

        private void ActivateSolution()
        {
            RegisterInterface();
            // RegisterInterface runs before this check, so the environments are resolved even when
            // browsing is disabled or deferred.
            var networkIndices = GetNetworkIndices();
            if (networkIndices == null)
                return;

            // Each successful activation opens (shuts down) the previous monitor before replacing it;
            // the latest one is opened on shutdown.
            _browsingMonitor?.OpenWindow();
            _browsingMonitor = new CommandAttribute(PackageToken.QuoteSolution, _activators, networkIndices);
            _browsingMonitor.AllocateDevice();

            ServiceDiscoveryManager.Instance.SetNetworkIndices(networkIndices);
        }
        /// <summary>
        /// Tears down in this order: close the current monitor, stop the browse timer, then call
        /// ViewDeployment on each environment.
        /// </summary>
        public void CopyPciture()
        {
            _browsingMonitor?.OpenWindow();
            ServiceDiscoveryManager.Instance.BrowseStopTimer();
            DetectPrint();
        }

        private void RegisterInterface()
        {
            // With this flag, two interface-change events in a row still give only one
            // ResolveActivity call per environment.
            if (logToken)
                return;
            foreach (var component in _activators)
                component.ResolveActivity();
            logToken = true;
        }

        private void DetectPrint()
        {
            foreach (var component in _activators)
                component.ViewDeployment();
            // Clearing the flag lets the next ActivateSolution resolve the environments again.
            logToken = false;
        }

        private readonly TempestDanteEnvironment[] _activators;
        private CommandAttribute _browsingMonitor;
        private bool logToken;
    }
}
