/*
 * Drives detection, availability checking and an optional factory-settings restore for a single
 * adapter, either once on the caller's thread or repeatedly on its own background thread. Each
 * pass of DetectCheckAndRestore queries hardware only until the config reports it detected, and
 * checks availability only while the config is initialising. It attempts a restore once the
 * adapter has been available for over 50 seconds. The thread loops until the adapter has left the
 * NotDetected and DetectedAndInitialising states and no restore is pending. It then raises
 * FinishedOk or FinshedWithError with the AdapterConfig as sender.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils
{
    public class DetectionManager
    {
        public event EventHandler FinishedOk;   // subscribe to this to respond to a successful detection
        public event EventHandler FinshedWithError;  // subscribe to this to respond to a unsuccessful/error ending

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DetectionManager", SourceLevels.Warning);
        private readonly AdapterConfig m_adapterConfig;
        /// <summary>
        /// Null when restore was not requested; NeedToRestore treats null as nothing to restore.
        /// </summary>
        private readonly SettingsRestore m_adapterRestore;
        private readonly EmbeddedDetectionQuery m_queryHandler;
        private readonly AdapterDetection m_adapterDetection;
        private readonly bool m_fixBadStatus;
        private Thread m_myThread;

        public DetectionManager(AdapterConfig conf, bool shouldRestore, EmbeddedDetectionQuery query, AdapterDetection detection, bool fixBadStatus)
        {
            m_adapterConfig = conf;
            if (shouldRestore)
            {
                m_adapterRestore = new SettingsRestore();
            }
            m_queryHandler = query;
            m_adapterDetection = detection;
            m_fixBadStatus = fixBadStatus;
        }

        public void StartDetectionThread()
        {
            // A second call is logged and ignored, so each manager runs at most one detection
            // thread.
            if (m_myThread != null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "DetectionThread already running for {0}", m_adapterConfig.Id);
                return;
            }

            // Background thread so an adapter that is still polling does not keep the process
            // alive.
            m_myThread = new Thread(ManageDetection)
            {
                Name = "Embedded NIC detection for " + m_adapterConfig.Id,
                IsBackground = true,
                Priority = ThreadPriority.Normal,
            };
            ThreadManager.Add(m_myThread);
            m_myThread.Start();
        }

        public void DetectCheckAndRestore()
        {
            // Exceptions from any step are logged and swallowed so the polling loop keeps running;
            // a failure skips the later steps for this pass only.
            try
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "DetectCheckAndRestore called for {0}  (state={1})", m_adapterConfig, m_adapterConfig.State);

                DetectHardware();

                CheckAvailabilityStatus();

                RestoreFactorySettings();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "DetectCheckAndRestore threw {0}", ex);
            }
        }

        private void ManageDetection()
        {
            try
            {
                int sleepInterval = 2000;
                int count = 0;
                // A pending restore keeps the loop alive even after the state has settled.
                while (m_adapterConfig.State == InitState.NotDetected
                    || m_adapterConfig.State == InitState.DetectedAndInitialising
                    || NeedToRestore())
                {
                    DetectCheckAndRestore();
                    // count is compared before it is incremented, so the first 11 sleeps are 2 s
                    // and every sleep from the 12th on is 10 s; sleepInterval is never reset.
                    if (count++ > 10) sleepInterval = 10000;
                    Thread.Sleep(sleepInterval);  // slow this down as time goes on
                }

                DoFinish();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "ManageDetectionAndSetup threw {0}", ex);
            }
        }

        private void DetectHardware()
        {
            if (!m_adapterConfig.HardwareDetected)
            {
                m_queryHandler.RunQueryAndDetect(m_adapterConfig.Id, m_adapterDetection);
            }
        }

        private void CheckAvailabilityStatus()
        {
            if (m_adapterConfig.State == InitState.DetectedAndInitialising)
            {
                m_adapterConfig.CheckAvailabilityStatus(m_fixBadStatus);
            }
        }

        private void RestoreFactorySettings()
        {
            if (NeedToRestore())
            {
                // Measures how long the adapter has been available: a pass at 20 s skips the
                // restore, while a pass at 52 s attempts it.
                TimeSpan delta = DateTime.Now - m_adapterConfig.DeviceAvailTimeStamp.Value;
                if (delta > TimeSpan.FromSeconds(50.0))
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0}, attempting restore after {1} secs", m_adapterConfig.Id, delta);
                    m_adapterRestore.TryRestore(m_adapterConfig);
                }
                else
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0} called, not attempting restore yet", m_adapterConfig.Id);
                }
            }
        }

        private bool NeedToRestore()
        {
            // When restore is enabled, the polling loop can end only after RestoreAttempted
            // becomes true.
            return m_adapterRestore != null && !m_adapterRestore.RestoreAttempted && m_adapterConfig.AvailableForUse;
        }

        private void DoFinish()
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "DoFinish for {0} called, state={1}", m_adapterConfig.Id, m_adapterConfig.State);
            // The event chosen depends only on AvailableForUse at finish time, not on the last
            // state.
            if (m_adapterConfig.AvailableForUse)
            {
                FinishedOk?.Invoke(m_adapterConfig, EventArgs.Empty);
            }
            else
            {
                FinshedWithError?.Invoke(m_adapterConfig, EventArgs.Empty);
            }
        }

    }
}
