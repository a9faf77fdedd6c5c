/*
 * Detects a single LAN adapter synchronously on the calling thread, using two WMI queries. The
 * constructor passes no restorable ids, installs a SolsaAdapterDetection and creates the adapter
 * configs from it. Under m_lock, DetectAdapters queries physical adapters and adapter
 * configurations. It hands both result lists to SolsaAdapterUtils to choose the LAN adapter and
 * registers that adapter with DetectionInfo. It then sets the finished flag, raises the finished
 * event, and forces a settings-change check outside the lock. The scope is stored but does not
 * change what is queried.
 */
using System.Diagnostics;
using System.Linq;
using System.Management;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.NetworkUtils.Platform;

using NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{
    public class SolsaHardware : AdapterHardware
    {
        /// <summary>
        /// Set in DetectAdapters and never reset, so it stays true after the first call.
        /// </summary>
        private bool m_adapterDetectionFinished;
        /// <summary>
        /// WQL query limited to physical adapters.
        /// </summary>
        private const string LanAdapterQueryString = "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\"";
        private const string NetworkAdapterConfigurationQueryString = "SELECT * FROM Win32_NetworkAdapterConfiguration";
        private readonly SolsaAdapterUtils m_solsaAdapters;

        public SolsaHardware(SolsaAdapterUtils solsaAdapters)
            : base(null)
        {
            m_solsaAdapters = solsaAdapters;
            DetectionInfo = new SolsaAdapterDetection();
            CreateAdapters();
        }

        private SolsaAdapterUtils SolsaAdapters
        {
            get { return m_solsaAdapters; }
        }

        public override bool AllAdaptersDetectionFinished
        {
            get { return m_adapterDetectionFinished; }
        }

        public override void DetectAdapters(DetectionScope scope)
        {
            AdapterDetectionScope = scope;

            lock (m_lock)
            {
                DetectLanAdapter();

                // Dereferenced without a null check, so a LAN config must already exist from
                // CreateAdapters.
                var lan = GetAdapterConfig(NetAdapterId.Lan);
                if (!lan.AvailableForUse)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0,
                        "DetectAdapters: No configurable LAN adapter was found!");
                }
                // Set even when no usable LAN adapter was found: finished means the attempt ended,
                // not that it succeeded.
                m_adapterDetectionFinished = true;
                // Raised while m_lock is held, so subscribers run inside the lock.
                OnAllAdaptersDetectionFinishedChanged();
            }

            Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
        }

        private void DetectLanAdapter()
        {
            using (var win32LanAdapterQuery = new WmiQuery(LanAdapterQueryString, Trace))
            using (var win32LanAdapterConfigQuery = new WmiQuery(NetworkAdapterConfigurationQueryString, Trace))
            {
                win32LanAdapterQuery.Run();
                win32LanAdapterConfigQuery.Run();

                // Both queries must return at least one row; otherwise nothing is added to
                // DetectionInfo.
                if (win32LanAdapterQuery.NumResults != 0 && win32LanAdapterConfigQuery.NumResults != 0)
                {
                    var detectedSolsaLanAdapter = SolsaAdapters.GetDetectedSolsaLanAdapter(
                        win32LanAdapterQuery.Objects.Cast<ManagementObject>().ToList(),
                        win32LanAdapterConfigQuery.Objects.Cast<ManagementObject>().ToList());

                    DetectionInfo.AddAdapter(NetAdapterId.Lan, detectedSolsaLanAdapter);
                }
            }
        }

        protected override void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Found Network Hardware {0}", new object[] {e});

            var adapterConfig = GetAdapterConfig(e.Id);
            if (adapterConfig != null)
            {
                // Unlike EmbeddedHardware, this re-initialises the config on every report and then
                // re-checks its availability.
                adapterConfig.InitialiseFromDetectedGuid(e.GuidStr, e.WmiManagementObject);
                adapterConfig.CheckAvailabilityStatus(false);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "OnAdapterDetected: called with data for invalid adapter {0}", new object[] {e.Id});
            }
        }
    }
}
