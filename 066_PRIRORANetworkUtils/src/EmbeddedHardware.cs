/*
 * Runs adapter detection on embedded platforms by creating one DetectionManager per adapter in
 * scope; all of them share one EmbeddedDetectionQuery and the base detection object. Managers poll
 * on their own threads, and hardware reports arrive through OnAdapterDetected, which initialises
 * the matching config once. When a manager finishes OK, platform-specific OCP checks run under
 * m_lock. Once the number of OK finishes reaches the number of managers created so far, a
 * settings-change check is forced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class EmbeddedHardware : AdapterHardware
    {
        private int m_finishedCount;
        private readonly OcpAdapterUtils m_ocpAdapters = new OcpAdapterUtils(Trace);
        private readonly EmbeddedDetectionQuery m_queryHandler = new EmbeddedDetectionQuery();
        private readonly List<DetectionManager> m_detectionManagers = new List<DetectionManager>();
        /// <summary>
        /// Ids that already have a manager; repeated DetectAdapters calls, such as LanOnly followed
        /// by All, create managers only for ids not yet seen.
        /// </summary>
        private readonly HashSet<NetAdapterId> m_polledAdapterIds = new HashSet<NetAdapterId>();

        public EmbeddedHardware(ProductHardwarePlatform platform, IEnumerable<NetAdapterId> restorableAdapterIds)
            : base(platform, restorableAdapterIds)
        {
        }

        /// <summary>
        /// LanOnly restricts detection to the Lan config; any other scope covers every config.
        /// </summary>
        private IEnumerable<AdapterConfig> AdaptersToDetect
        {
            get
            {
                if (AdapterDetectionScope != DetectionScope.LanOnly)
                {
                    return GetAllAdapters();
                }

                return GetAllAdapters().Where(config => config.Id == NetAdapterId.Lan);
            }
        }

        public override void DetectAdapters(DetectionScope scope)
        {
            AdapterDetectionScope = scope;

            var newManagers = new List<DetectionManager>();
            foreach (AdapterConfig config in AdaptersToDetect)
            {
                // HashSet.Add returns false for an id already polled, so each adapter gets at most
                // one manager.
                if (m_polledAdapterIds.Add(config.Id))
                    newManagers.Add(CreateDetectionManager(config));
            }
            m_detectionManagers.AddRange(newManagers);

            if (AdapterDetectionScope == DetectionScope.LanOnly)
            {
                // In LanOnly scope each new manager runs one synchronous pass before its thread
                // starts.
                newManagers.ForEach(manager => manager.DetectCheckAndRestore());
            }

            newManagers.ForEach(manager => manager.StartDetectionThread());
        }

        private DetectionManager CreateDetectionManager(AdapterConfig config)
        {
            // The scope is read when the manager is created, so each manager keeps the
            // fix-bad-status choice of the call that created it.
            bool fixBadStatus = AdapterDetectionScope == DetectionScope.All || HardwarePlatform == ProductHardwarePlatform.EmbeddedHasCopperLan;
            // A null restorable list means no adapter is restored.
            bool shouldRestore = RestorableAdapterIds != null && RestorableAdapterIds.Contains(config.Id);

            DetectionManager manager = new DetectionManager(config, shouldRestore, m_queryHandler, DetectionInfo, fixBadStatus);
            manager.FinishedOk += OnDetectionFinishedOk;
            manager.FinshedWithError += OnDetectionFinishedWithError;
            return manager;
        }

        private void OnDetectionFinishedWithError(object sender, EventArgs e)
        {
            lock (m_lock)
            {
                // The sender is the AdapterConfig passed by DetectionManager.DoFinish, not the
                // manager.
                AdapterConfig config = sender as AdapterConfig;
                if (config != null)
                {
                    if (!config.HardwareDetected)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "DetectionFinshedWithError: no detected hardware found for adapter \"{0}\"!", config.Id);
                        return;
                    }

                    if (!config.AvailableForUse)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "DetectionFinshedWithError: adapter \"{0}\" could not be configured for use!", config.Id);
                    }
                }
            }
        }

        private void OnDetectionFinishedOk(object sender, EventArgs e)
        {
            lock (m_lock)
            {
                AdapterConfig config = sender as AdapterConfig;
                if (config != null)
                {
                    if (HardwarePlatform == ProductHardwarePlatform.EmbeddedEtherCAT && config.Id == NetAdapterId.OcpPrimary)
                    {
                        CheckOcpPrimaryAdapter(config);
                    }

                    if (HardwarePlatform == ProductHardwarePlatform.EmbeddedHasLegacyAdapter)
                    {
                        if (config.Id == NetAdapterId.OcpPrimary || config.Id == NetAdapterId.OcpSecondary)
                        {
                            CheckOcpBindingOrder();
                        }
                    }

                    Trace.TraceEvent(TraceEventType.Information, 0, "Network adapter \"{0}\" detected and restored.", config.Id);
                }

                // Only this OK handler increments the count; with three managers, the settings
                // check runs on the third OK finish.
                if (++m_finishedCount == m_detectionManagers.Count)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "All network adapters are now available.");
                    Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
                }
            }
        }

        private void CheckOcpPrimaryAdapter(AdapterConfig config)
        {
            if (HardwarePlatform == ProductHardwarePlatform.EmbeddedEtherCAT && config.Id == NetAdapterId.OcpPrimary)
            {
                // Waits 50 seconds on the detection thread that raised the event, while
                // OnDetectionFinishedOk holds m_lock, before checking fixed mode.
                Thread.Sleep(new TimeSpan(0, 0, 50));
                if (config.AvailableForUse)
                {
                    m_ocpAdapters.CheckOcpPrimaryFixedMode(config);
                }
            }

            // Runs whether or not the adapter is available, with no secondary adapter.
            m_ocpAdapters.CheckOcpAdaptersBindingOrder(config, null);
        }

        private void CheckOcpBindingOrder()
        {
            AdapterConfig primary = GetAdapterConfig(NetAdapterId.OcpPrimary);
            AdapterConfig secondary = GetAdapterConfig(NetAdapterId.OcpSecondary);
            // Binding order is checked only once both OCP adapters are available, so whichever
            // adapter finishes second triggers it.
            if (primary.AvailableForUse && secondary.AvailableForUse)
            {
                m_ocpAdapters.CheckOcpAdaptersBindingOrder(primary, secondary);
            }
        }

        protected override void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Found Network Hardware {0}", e);

            AdapterConfig config = GetAdapterConfig(e.Id);
            if (config != null)
            {
                // Reports for an adapter that is already detected are ignored, so the first report
                // wins.
                if (!config.HardwareDetected)
                {
                    config.InitialiseFromDetectedGuid(e.GuidStr, e.WmiManagementObject);
                }
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "OnAdapterDetected: called with data for invalid adapter {0}", e.Id);
            }
        }
    }
}
