using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.DanteDotNet.Routing
{
    // Encapsulates transport of SystemStatus and DeviceInfo for a given RoutingDevice.
    // The presumption is that we need the most current version of these items, but at
    // the same time the device is supposed to refresh them every 10 seconds or so
    // (though we only know the channels ones are confirmed).
    public abstract class TimeoutRetryDeviceStatusHandler : IDeviceStatusHandler, IDisposable
    {
        #region Construction and Destruction

        protected TimeoutRetryDeviceStatusHandler(TraceSource traceSource)
        {
            TraceSource = traceSource;
            // The timer is created disarmed; ValidateStatus arms it.
            m_retryStatusQueryTimer = new System.Threading.Timer(OnRetryStatus, this,
                                                                Timeout.Infinite, Timeout.Infinite);
        }

        // Disposes owned resources
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool safeToDisposeManagedObjects)
        {
            if (safeToDisposeManagedObjects)
            {
                // The lock keeps a concurrent OnRetryStatus from re-arming the timer while it is
                // being disposed.
                lock (m_statusSync)
                {
                    InvalidateStatusCore();
                    // Cleanup internally owned resources
                    m_retryStatusQueryTimer?.Dispose();
                    m_retryStatusQueryTimer = null;
                }
            }
        }
        #endregion

        #region Public and Protected members

        protected TraceSource TraceSource { get; }

        // Periodic query status process
        private int m_retryStatusQueryInterval;
        private const int c_retryStatusQueryIntervalInitial = 5000; // 5 Seconds
        private const int c_retryStatusQueryIntervalStep = 5000; // 5 Seconds
        private const int c_retryStatusQueryIntervalMax = 30000; // 30 Seconds

        private System.Threading.Timer m_retryStatusQueryTimer;

        // Times that this device info request was sent without a reply.
        public int StatusQueryAttempts { get; private set; }

        private static readonly Random s_randomGenerator = new Random();

        // Indicates that the first status update (SystemStatus or DeviceInfo) has been received
        public bool HasReceivedStatus { get; private set; }

        // Notifies subscribers that either or both SystemStatus or DeviceInfo changed
        public event EventHandler StatusChanged;
        #endregion

        #region Member Functions

        // Called when outgoing messages timeout on the timer.
        private void OnRetryStatus(object state)
        {
            var requestStatusUpdate = false;
            lock (m_statusSync)
            {
                // -1 marks retrying as stopped, either after a reply or an invalidation, so a late
                // timer callback does nothing.
                if (m_retryStatusQueryInterval != -1)
                {
                    // Backoff goes 5s, 10s, 15s and so on, capped at 30s; each wait is jittered by
                    // plus or minus 10%.
                    m_retryStatusQueryInterval = Math.Min(m_retryStatusQueryInterval + c_retryStatusQueryIntervalStep,
                                                          c_retryStatusQueryIntervalMax);
                    m_retryStatusQueryTimer?.Change(GetRandomizedInterval(m_retryStatusQueryInterval), Timeout.Infinite);
                    requestStatusUpdate = true;
                }
            }

            // If our timeout count has been cleared as a result of receiving a reply to a request within
            // the timeout period, this is no longer needed.
            if (requestStatusUpdate)
            {
                // Counting and requesting happen outside the lock so RequestStatusUpdate cannot
                // deadlock against m_statusSync.
                ++StatusQueryAttempts;
                RequestStatusUpdate();
            }
        }

        // Called when we have determined that our local status is out-of-date for some
        // reason, such as following a device reconnect.  Clears certain internal states
        // and notifies subscribers that cached data is no longer valid.
        // Note: The caller is responsible for provisioning a new status update!

        // Note: The client code needs to hold the SU lock
        public void InvalidateStatus()
        {
            lock (m_statusSync)
            {
                InvalidateStatusCore();
                HasReceivedStatus = false;
            }

            // ResetStatus runs outside m_statusSync even though its comment asks for the state
            // lock to be held.
            ResetStatus();
        }

        // A query for DeviceInfo is used to verify that the device is online and responsive
        // and only has to succeed once.
        // It would be straightforward to implement a mechanism to repeatedly do this periodically
        // in order to provide feedback to the GUI in the case of an error condition, but that
        // is not a problem our group is licensed to solve, so we do not provide one.  This is because
        // a failure at this level is not deterministic in that it can represent a permanent network
        // failure, or a potentially temporary situation such as a buffer overflow in the device which
        // the process can sometimes automatically recover from without user intervention.
        // So trying to abstract any of this would be unlikely to make the situation any clearer to
        // the user and would only serve to consume thread priority on the device with unnecessary
        // polling, with a possible performance impact to real-time threads.
        public void ValidateStatus()
        {
            lock (m_statusSync)
            {
                // Restarts the backoff at 5s; the first request goes out immediately below and the
                // timer retries if no reply arrives.
                StartStatusRetryInterval();
            }

            ++StatusQueryAttempts;
            RequestStatusUpdate();
        }

        // Notifies subscribers that device status has been updated
        protected void OnStatusUpdateReceived()
        {
            lock (m_statusSync)
            {
                HasReceivedStatus = true;
                // A reply stops the retry timer; StatusQueryAttempts is not reset here.
                InvalidateStatusCore();
            }
        }

        protected void OnStatusChanged()
        {
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }


        // Hold the state lock, this function is not threadsafe.  Do not call outside the class.
        protected abstract void ResetStatus();
        protected abstract void RequestStatusUpdate();


        // Private Members


        private void StartStatusRetryInterval()
        {
            m_retryStatusQueryInterval = c_retryStatusQueryIntervalInitial;
            m_retryStatusQueryTimer?.Change(GetRandomizedInterval(m_retryStatusQueryInterval), Timeout.Infinite);
        }

        // The caller must hold the m_statusSync lock.
        private void InvalidateStatusCore()
        {
            m_retryStatusQueryInterval = -1;
            // Changing the due time to -1, Timeout.Infinite, disarms the timer.
            m_retryStatusQueryTimer?.Change(m_retryStatusQueryInterval, Timeout.Infinite);
        }

        // Help us offset timers a bit so that we don't get them all synchronized
        private int GetRandomizedInterval(int currentInterval)
        {
            double random = s_randomGenerator.NextDouble();
            // Scales by 0.9 to 1.1; a 5000 ms interval becomes 4500 to 5500 ms.
            double factor = 1.0 + (random - 0.5) * 0.2;    // 10% either way
            return (int)(currentInterval * factor);
        }

        private readonly object m_statusSync = new();
        #endregion
    }
}
