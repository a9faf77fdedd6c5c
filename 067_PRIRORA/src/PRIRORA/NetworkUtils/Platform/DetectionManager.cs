/*
 * Runs adapter detection and setup for a single adapter on a background thread and reports the
 * outcome through events. Each poll takes syncLock and then runs these steps in order: detect the
 * hardware if it has not been found yet, check availability while the adapter is initialising, run
 * the one-shot post-detection action once the adapter is available, and try a settings restore.
 * Polling stops once the adapter leaves the not-detected and initialising states with no restore
 * pending, or after 70 polls. DoFinish then raises FinishedOk or FinshedWithError depending on
 * AvailableForUse, passing the AdapterConfig as the sender.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
    public class DetectionManager
    {
        public event EventHandler FinishedOk;
        public event EventHandler FinshedWithError;
        public event EventHandler ReachedWarningPollCount;

        /// <summary>
        /// settingsRestore stays null unless shouldRestore is true. In that case RestorePending is
        /// always false, and no restore is ever attempted.
        /// </summary>
        public DetectionManager(AdapterConfig conf, bool shouldRestore, EmbeddedDetectionQuery query, AdapterDetection detection, bool fixBadStatus, Action<AdapterConfig> postDetectionAction)
        {
            adapterConfig = conf;
            if (shouldRestore)
            {
                settingsRestore = new SettingsRestore();
            }
            detectionQuery = query; 
            adapterDetection = detection;
            fixAdapterBadStatus = fixBadStatus; 
            postDetection = postDetectionAction;
        }
        /// <summary>
        /// The thread field is never cleared, so any later call only logs an error, even after the
        /// loop has ended. The thread is registered with ThreadManager before it starts.
        /// </summary>
        public void StartDetectionThread()
        {
            if (detectionThread != null)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "DetectionThread already running for {0}", adapterConfig.Id);
                return;
            }
            detectionThread = new Thread(DoDetectionAndSetupPollingLoop)
            {
                Name = "Embedded NIC detection for " +  adapterConfig.Id,
                IsBackground = true,
                Priority = ThreadPriority.Normal
            };
            ThreadManager.Add(detectionThread);
            detectionThread.Start();
        }
        /// <summary>
        /// The order matters: the post-detection action and the restore both depend on
        /// AvailableForUse, which the earlier steps can change. Exceptions are logged and
        /// swallowed, so one failed poll does not end the loop.
        /// </summary>
        public void DetectCheckAndRestore() // called by the detection thread periodically for each query thread.
        {
            try
            {
                lock (syncLock)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "DetectCheckAndRestore called for {0}  (state={1})", adapterConfig, adapterConfig.State);
                    DetectIfNeeded();
                    CheckAvailabilityIfInitialising();
                    RunPostDetectionAction();
                    TryRestore();
                }
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "DetectCheckAndRestore threw {0}", exception);
            }
        }
        /// <summary>
        /// The first 10 polls are 2 seconds apart. After that, the gap becomes 10 seconds if the
        /// adapter is not InitialisedOk, and it never goes back to 2 seconds. At most this is about
        /// 10 × 2 + 60 × 10 = 620 seconds of sleeping before DoFinish runs.
        /// </summary>
        private void DoDetectionAndSetupPollingLoop()
        {
            try
            {
                var period = 2000;
                var pollCount = 0;
                while (ShouldKeepPolling() && pollCount < 70)
                {
                    // initialise and restore only above due to PRIRORA6-855.
                    DetectCheckAndRestore();
                    ++pollCount;
					if (pollCount >= 10 && adapterConfig.State != InitState.InitialisedOk) 
						period = 10000;
					// The check needs pollCount to equal exactly 20, so the slow warning fires at
					// most once per run.
					if (!adapterConfig.AvailableForUse && pollCount == 20)
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, "DoDetectionAndSetupPollingLoop: detection and setup is slow for interface {0}", adapterConfig.Id);
                        OnReachedWarningPollCount();
                    }
                    Thread.Sleep(period);
                }

                DoFinish();
            }
            catch (Exception exception)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "DoDetectionAndSetupPollingLoop threw {0}", exception);
            }
        }
        private bool ShouldKeepPolling()
        {
            return adapterConfig.State == InitState.HardwareNotDetected
                   || adapterConfig.State == InitState.DetectedAndInitialising
                   || RestorePending();
        }
        private void DetectIfNeeded()
        {
            if (adapterConfig.HardwareDetected == false)
            {
                detectionQuery.RunQueryAndDetect(adapterConfig.Id, adapterDetection);
            }
        }
        private void CheckAvailabilityIfInitialising()
        {
            if (adapterConfig.State == InitState.DetectedAndInitialising)
            {
                adapterConfig.CheckAvailabilityStatus(fixAdapterBadStatus);
            }
        }
        /// <summary>
        /// A restore is held back until the adapter has been available for more than 50 seconds.
        /// DeviceAvailTimeStamp must have a value whenever RestorePending is true, because .Value
        /// is read without a check.
        /// </summary>
        private void TryRestore()
        {
            if (RestorePending())
            {
                var valueLimit = DateTime.Now - adapterConfig.DeviceAvailTimeStamp.Value;
                if (valueLimit > TimeSpan.FromSeconds(50))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0}, attempting restore after {1} secs", adapterConfig.Id, valueLimit);
                    settingsRestore.TryRestore(adapterConfig);
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0} called, not attempting restore yet", adapterConfig.Id);
                }
            }
        }
        /// <summary>
        /// The action is cleared after its first call, so it runs once even though this method is
        /// called on every poll.
        /// </summary>
        private void RunPostDetectionAction()
        {
            if (adapterConfig.AvailableForUse)
            {
                if (postDetection != null)
                {
                    postDetection(adapterConfig);
                    postDetection = null;
                }
            }
        }
        private bool RestorePending()
        {
            return settingsRestore != null && settingsRestore.RestoreAttempted == false && adapterConfig.AvailableForUse;
        }
        private void DoFinish()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "DoFinish for {0} called, state={1}", adapterConfig.Id, adapterConfig.State);
            if (adapterConfig.AvailableForUse)
            {
                // report detection OK.
                FinishedOk?.Invoke(adapterConfig, EventArgs.Empty);
            }
            else
            {
                // report fail.
                FinshedWithError?.Invoke(adapterConfig, EventArgs.Empty);
            }
        }
        private void OnReachedWarningPollCount() // what to do if we meet warning count before good or otherwise: either we did not detect when we might have, had a media stall or otherwise, or genuinely no cable or no device for range of adapters.
        {
            var handler = ReachedWarningPollCount;
            handler?.Invoke(adapterConfig, EventArgs.Empty);
        }

        private readonly AdapterConfig adapterConfig;
        private readonly SettingsRestore settingsRestore;
        private readonly EmbeddedDetectionQuery detectionQuery;
        private readonly AdapterDetection adapterDetection;
        private readonly bool fixAdapterBadStatus;
        private Action<AdapterConfig> postDetection;
        private readonly object syncLock = new object();
        private Thread detectionThread;
        private readonly static SeverityTraceSource trace = new SeverityTraceSource("DetectionManager", SourceLevels.Warning);
    }
}
