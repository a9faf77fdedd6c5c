/*
 * Detects network adapters on embedded hardware by running one DetectionManager per adapter, each
 * with its own polling thread. The constructor picks a detection implementation from the hardware
 * platform and product file structure, falling back when neither matches, and then creates the
 * adapter configs. DetectAdapters creates managers only for adapters that are not yet polled and
 * starts them. For LanOnly scope it handles only the LAN adapter and runs its check-and-restore
 * step synchronously first. Each manager's success or error report increments a counter under
 * m_lock. When the counts add up to the number of managers, completion is traced, a
 * settings-change check is forced and the finished event is raised.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkUtils.Platform;
using NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{
    public class EmbeddedHardware : AdapterHardware
    {
        /// <summary>
        /// Count managers that raised FinishedOk and FinshedWithError respectively; their sum is
        /// compared with _detectionManagers.Count.
        /// </summary>
        private int _pollEndCount,
                    _pollErrorCount;
        private readonly bool _tryFixAdapterErrorStatus;
        private readonly OcpAdapterUtils _ocpAdapterUtils = new OcpAdapterUtils(Trace);
        private readonly EmbeddedDetectionQuery _detectionQuery = new EmbeddedDetectionQuery();
        private readonly List<DetectionManager> _detectionManagers = new List<DetectionManager>();
        /// <summary>
        /// Ids that already have a manager; HashSet.Add returns false for a repeated id, so each
        /// adapter gets at most one manager across calls.
        /// </summary>
        private readonly HashSet<NetAdapterId> _polledAdapterIds = new HashSet<NetAdapterId>();
        /// <summary>
        /// Stays false until the first DetectAdapters call, so a fresh instance does not report
        /// finished even though 0 + 0 equals its 0 managers.
        /// </summary>
        private bool _detectionStarted;

        public EmbeddedHardware(IEnumerable<NetAdapterId> restorableAdapterIds, bool tryFixAdapterErrorStatus)
            : base(restorableAdapterIds)
        {
            _tryFixAdapterErrorStatus = tryFixAdapterErrorStatus;
            // Must come before CreateAdapters, which reads DetectionInfo.
            SetupDetectionFromEnvironment();
            CreateAdapters();
        }

        public override bool AllAdaptersDetectionFinished
        {
            get
            {
                lock (m_lock)
                {
                    // Detection is not finished before DetectAdapters has added its managers.
                    return _detectionStarted && _pollEndCount + _pollErrorCount == _detectionManagers.Count;
                }
            }
        }

        /// <summary>
        /// Managers are appended on every call and never cleared; a second call adds and starts
        /// managers only for adapters not already polled.
        /// </summary>
        public override void DetectAdapters(DetectionScope scope)
        {
            AdapterDetectionScope = scope;

            // Create detection managers for each network adapter
            var newManagers = new List<DetectionManager>();
            // Under LanOnly only the LAN adapter is considered. A LanOnly call followed by a wider
            // scope therefore adds managers for the remaining adapters only.
            foreach (var netAdapterConfig in DetectableAdapters)
            {
                if (_polledAdapterIds.Add(netAdapterConfig.Id))
                    newManagers.Add(CreateDetectionManager(netAdapterConfig));
            }
            // New managers join the list before any of them starts polling, because each report is
            // compared against the full Count.
            _detectionManagers.AddRange(newManagers);

            lock (m_lock)
            {
                _detectionStarted = true;
                // If no adapter is detectable, no manager will ever report, so completion must be
                // signalled here or it would never happen.
                if (_detectionManagers.Count == 0)
                    SetAllAdaptersDetectionFinished();
            }

            // For the initial detection we call DetectCheckAndRestore() prior to starting the polling threads
            if (AdapterDetectionScope == DetectionScope.LanOnly)
            {
                // Runs on the caller's thread, one adapter after another, before any polling
                // thread starts.
                newManagers.ForEach(manager => manager.DetectCheckAndRestore());
            }

            // Start all polling threads
            newManagers.ForEach(manager => manager.StartDetectionThread());
        }

        private DetectionManager CreateDetectionManager(AdapterConfig config)
        {
            // A null RestorableAdapterIds means no adapter is restored.
            var restore = RestorableAdapterIds != null && RestorableAdapterIds.Contains(config.Id);
            // The post-detection action is null for every adapter except the X86 live-family LAN
            // case.
            var manager = new DetectionManager(config, restore, _detectionQuery, DetectionInfo, _tryFixAdapterErrorStatus, GetAdapterDetectionPostAction(config));
            manager.FinishedOk += AdapterDetectionFinished;
            manager.FinshedWithError += FinishErrorHandler;
            manager.ReachedWarningPollCount += ReachedWarningPollCountHandler;

            return manager;
        }

        private void ReachedWarningPollCountHandler(object sender, System.EventArgs eventArgs)
        {
            OnAdapterDetectionIsSlowWarning(sender, eventArgs);
        }

        private void FinishErrorHandler(object sender, System.EventArgs eventArgs)
        {
            lock (m_lock)
            {
                // Only reports whose sender is an AdapterConfig are counted; any other sender
                // leaves the counts unchanged and cannot complete detection.
                var network = sender as AdapterConfig;
                if (network != null)
                {
                    _pollErrorCount++;

                    // The error is counted either way; the trace shows whether hardware was
                    // missing or was found but could not be configured, and neither message is
                    // written if both checks pass.
                    if (!network.HardwareDetected)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0,
                            "DetectionFinshedWithError: no detected hardware found for adapter \"{0}\"!", new object[] { network.Id });
                    }
                    else if (!network.AvailableForUse)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0,
                            "DetectionFinshedWithError: adapter \"{0}\" could not be configured for use!", new object[] { network.Id });
                    }

                    SetAllAdaptersDetectionFinished();
                }
            }
        }

        private void AdapterDetectionFinished(object sender, System.EventArgs eventArgs)
        {
            lock (m_lock)
            {
                var network = sender as AdapterConfig;
                if (network != null)
                {
                    _pollEndCount++;

                    Trace.TraceEvent(TraceEventType.Information, 0,
                        "Network adapter \"{0}\" detected and restored.", new object[] { network.Id });

                    SetAllAdaptersDetectionFinished();
                }
            }
        }

        private System.Action<AdapterConfig> GetAdapterDetectionPostAction(AdapterConfig networkId)
        {
            // All three conditions must hold; for any other platform, option or adapter the
            // manager gets no post action.
            if (ProcessUtil.HardwarePlatform == HardwarePlatform.X86 && Options.Options.IsLiveFamily && networkId.Id == NetAdapterId.Lan)
                return DetectionPostActionOcpAdapter;

            return null;
        }

        private void SetAllAdaptersDetectionFinished()
        {
            // Every caller already holds m_lock. Example: with 3 managers and 3 successes the
            // information message is traced; with 2 successes and 1 error the error message is
            // traced. Both cases notify subscribers.
            if (AllAdaptersDetectionFinished)
            {
                if (_pollEndCount == _detectionManagers.Count)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "All network adapters are now available.");
                }
                else
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Some network adapters could not be detected.");
                }

                // Settings changes are checked before the finished subscribers are notified.
                Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
                OnAllAdaptersDetectionFinishedChanged();
            }
        }

        private IEnumerable<AdapterConfig> DetectableAdapters
        {
            get
            {
                // Any scope other than LanOnly yields every adapter config.
                return AdapterDetectionScope != DetectionScope.LanOnly ? GetAllAdapters() : GetAllAdapters().Where(x => x.Id == NetAdapterId.Lan);
            }
        }

        private void DetectionPostActionOcpAdapter(AdapterConfig networkId)
        {
            // Blocks the calling thread for 50 seconds before the OCP checks.
            Thread.Sleep(new System.TimeSpan(hours: 0, minutes: 0, seconds: 50));

            // Availability is read after the wait, so an adapter that became unusable in the
            // meantime is skipped.
            if (networkId.AvailableForUse && networkId.Id == NetAdapterId.Lan)
            {
                _ocpAdapterUtils.CheckOcpPrimaryFixedMode(networkId);
                _ocpAdapterUtils.CheckPrimaryOcpAdapterBindingOrder(networkId);
            }
        }

        protected override void OnAdapterDetected(object o, NetAdapterHwDetectionDataEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "Found Network Hardware {0}",
                             new object[] {e});

            var adapterConfig = GetAdapterConfig(e.Id);
            if (adapterConfig != null)    // found adapter configuration                
            {
                // An adapter that is already detected keeps its first initialisation, so repeat
                // reports for the same id are only traced.
                if (!adapterConfig.HardwareDetected) // don't bother re-initialising hardware if the adapter is already available for use          
                {
                    adapterConfig.InitialiseFromDetectedGuid(e.GuidStr, e.WmiManagementObject);
                }
            }
            else
            {
                // Reached for any id that CreateAdapters did not create a config for.
                Trace.TraceEvent(TraceEventType.Error, 0,
                   "OnAdapterDetected: called with data for invalid adapter {0}", new object[] { e.Id });
            }
        }

        private void SetupDetectionFromEnvironment()
        {
            // On X86 with neither Legacy nor Family structure, or on any platform other than X86
            // or Arm, DetectionInfo stays null and the fallback below is used.
            if (ProcessUtil.HardwarePlatform == HardwarePlatform.X86)
            {
                if (SystemFilePaths.AppProductFileStructure == SystemFilePaths.ProductFileStructure.Legacy)
                {
                    DetectionInfo = new LegacyNetAdapterDetection();
                }

                else if (SystemFilePaths.AppProductFileStructure == SystemFilePaths.ProductFileStructure.Family)
                {
                    DetectionInfo = new Silentium250NetAdapterDetection();
                }
            }
            else if (ProcessUtil.HardwarePlatform == HardwarePlatform.Arm)
            {
                DetectionInfo = new Emc128NetAdapterDetection();
            }

            if (DetectionInfo == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                                 "SetupDetectionFromEnvironment: could not determine a DetectionInfo from file structure \"{0}\" and hardware platform \"{1}\"",
                                 new object[] { SystemFilePaths.AppProductFileStructure, ProcessUtil.HardwarePlatform });
                DetectionInfo = new FallbackAdapterDetection();
            }
        }
    }
}
