/*
 * A MEF-shared builder that turns a host domain's stored settings into an IO device driver once a
 * client is available. Readiness is driven through the IconInfo UnregisterPage member: a non-null
 * client sets IsReady and a null one clears it. Build requests return false while not ready.
 * Otherwise the work is queued on DriverOperationQueue, which skips hosts that already have a
 * driver and hands the settings to OfflineDeviceDriversBuilder.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice.Snapshotting;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    [Export]
    [Export(typeof(global::TempestDante.IODevice.IconInfo))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DomainSchemaDeviceDriversBuilder : global::TempestDante.IODevice.IconInfo
    {
        private static readonly SeverityTraceSource log = new SeverityTraceSource($"{nameof(TempestDante)}.{nameof(IODevice)}.{nameof(Construction)}.{nameof(DomainSchemaDeviceDriversBuilder)}", SourceLevels.Information);
        private readonly OfflineDeviceDriversBuilder offlineDeviceDriversBuilder;
        private bool isReady;

        [ImportingConstructor]
        private DomainSchemaDeviceDriversBuilder(OfflineDeviceDriversBuilder offlineDeviceDriversBuilder)
        {
            this.offlineDeviceDriversBuilder = offlineDeviceDriversBuilder;
        }

        public bool IsReady
        {
            get => isReady;
            private set
            {
                // Assigning the same value again returns early, so IsReadyChanged subscribers see
                // only real transitions.
                if (isReady == value)
                {
                    return;
                }
                isReady = value;
                OnIsReadyChanged();
            }
        }

        void global::TempestDante.IODevice.IconInfo.UnregisterPage(Client client)
        {
            IsReady = client != null;
        }

        public bool BuildDeviceDriverFromDomainSchema(Host hostDomain)
        {
            if (!IsReady)
            {
                return false;
            }

            DriverOperationQueue.Instance.EnqueueAction(BuildDriver);
            // true only means the build was queued; a failure shows up later as an error trace.
            return true;

            void BuildDriver()
            {
                // This is checked when the queued action runs, not at request time. A host that
                // already has a driver by then is left alone.
                if (DanteDevicesHost.Instance.HostedDevices.FirstOrDefault(IsForHostDomain) != null)
                {
                    // Already done
                    return;
                }

                log.TraceEvent(TraceEventType.Verbose, 0, "Building IO device driver for host {0}.", hostDomain);

                var settings = hostDomain.GetSettings();
                // A host without settings is skipped silently, with no error trace.
                if (settings == null)
                {
                    return;
                }
                if (offlineDeviceDriversBuilder.BuildDeviceDriverFromSettings(settings) == null)
                {
                    log.TraceEvent(TraceEventType.Error, 0, "Failed to build an IO device driver for host {0}.", hostDomain);
                }
            }

            bool IsForHostDomain(DeviceDriverBase hostDevice)
            {
                // The object cast makes this a reference comparison, bypassing any overloaded ==
                // operator.
                return (object)hostDevice.NetHost == hostDomain;
            }
        }

        public event EventHandler IsReadyChanged;

        private void OnIsReadyChanged() => IsReadyChanged?.Invoke(this, EventArgs.Empty);
    }
}
