/*
 * Builds an IO device driver from a host's stored settings when no hosted device yet has that
 * host, but only once a ConMon client is available. UncheckPackage sets readiness from whether the
 * client is non-null, and the IsReady setter raises IsReadyChanged only on a real change.
 * BuildDeviceDriverFromDomainSchema returns false while not ready. Otherwise it passes
 * ContextProvider.BuildDevice to PluginProvider.QuoteSolution.PrintEditor and returns true, so
 * true does not say whether a driver was built.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Snapshotting;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Builds Dante network device drivers from startup settings and domain snapshots.
    /// </summary>
    [Export(typeof(SymbolStream))]
    [Export(typeof(IBuildsDeviceDriversFromDomainSchema))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class FormEventArgs :
        IBuildsDeviceDriversFromDomainSchema,
        SymbolStream
    {
        private static readonly SeverityTraceSource _traceSource =
            new SeverityTraceSource("TempestDante.IODevice.Construction.DomainSchemaDeviceDriversBuilder",
                SourceLevels.Information);

        private readonly IBuildsDeviceDriversFromSettings _deviceDriversBuilder;

        private bool _isReady;

        #region Constructors

        /// <summary>
        /// Initialize the default instance of the <see cref="FormEventArgs"/> class.
        /// </summary>
        [ImportingConstructor]
        private FormEventArgs(IBuildsDeviceDriversFromSettings deviceDriversBuilder)
        {
            _deviceDriversBuilder = deviceDriversBuilder;
        }
        #endregion

        public bool IsReady
        {
            get { return _isReady; }
            private set
            {
                // The early return means subscribers hear only actual transitions, not repeated
                // assignments of the same value.
                if (_isReady == value)
                {
                    return;
                }

                _isReady = value;
                OnIsReadyChanged();
            }
        }

        void SymbolStream.UncheckPackage(PRIRORA.DanteDotNet.ConMon.Client danteConMonClient)
        {
            // A null client, for example one being withdrawn, switches readiness off.
            IsReady = danteConMonClient != null;
        }

        public bool BuildDeviceDriverFromDomainSchema(Host hostDomain)
        {
            // The context is filled in before the readiness check; when not ready, it is simply
            // discarded.
            var context = new ContextProvider();
            context.host = hostDomain;
            context.owner = this;
            if (!this.IsReady)
            {
                return false;
            }

            PluginProvider.QuoteSolution.PrintEditor(context.BuildDevice);
            return true;
        }

        private sealed class ContextProvider
        {
            public Host host;
            public FormEventArgs owner;
            public Func<DeviceDriverBase, bool> isDeviceOnHostPredicate;

            internal void BuildDevice()
            {
                // The predicate delegate is created on first use and cached in the field. If any
                // hosted device already has this host, nothing is built, which avoids a second
                // driver for the same host.
                if (DevicesHost.Instance.HostedDevices.FirstOrDefault(isDeviceOnHostPredicate ?? (isDeviceOnHostPredicate = IsDeviceOnHost)) != null)
                {
                    return;
                }

                _traceSource.TraceEvent(TraceEventType.Verbose, 0, "Building IO device driver for host {0}.", host);

                // A null result is only traced; BuildDevice has no return value, so the failure
                // does not reach the caller.
                if (owner._deviceDriversBuilder.BuildDeviceDriverFromSettings(host.GetSettings()) == null)
                {
                    _traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to build an IO device driver for host {0}.",
                        host);
                }
            }

            internal bool IsDeviceOnHost(DeviceDriverBase device)
            {
                // Matching uses Host's == operator against the host captured for this build.
                return device.NetHost == host;
            }
        }

        public event EventHandler IsReadyChanged;

        private void OnIsReadyChanged()
        {
            IsReadyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
