using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation.Operations;

namespace WelveZo.Device
{
    /// <summary>
    /// Manages the transmission of ParameterSetStates and ensures rate limiting
    /// Each instance can buffer, loosely throttle updates to a particular
    /// predefined rate.
    /// </summary>
    sealed class TxManager : IDisposable, IBuffersTxComponentStates
    {
        private static readonly TraceSource trace
            = new SeverityTraceSource(typeof(TxManager).ToString());

        private const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// A single background thread serves every instance. It starts the first time the type is
        /// used and handles only managers placed in the shared queue.
        /// </summary>
        static TxManager()
        {
            var thread = new System.Threading.Thread(ProcessQueue)
            {
                Name = ThreadName,
                IsBackground = true
            };
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Shared by all instances. A manager sits here while it has work pending or is waiting to
        /// retry.
        /// </summary>
        private static readonly BlockingCollection<TxManager> queue
            = new BlockingCollection<TxManager>(new ConcurrentQueue<TxManager>());

        readonly HashSet<object> bufferingObjects = new HashSet<object>();

        private readonly ConfigOptions options;
        private readonly ITxManagerDelegate txDelegate;
        private long nextTransmitTimestamp;
        private readonly object bufferingLock = new object();
        private bool disposed;
        private bool autoValidate = true;
        private readonly object timerLock = new object();
        private static uint autoValidateDelayMs = 2000;
        private System.Threading.Timer autoValidateTimer;

        public TxManager(ConfigOptions options, ITxManagerDelegate txDelegate)
        {
            PriroraAssert.Assert(options != null);
            PriroraAssert.Assert(txDelegate != null);

            this.txDelegate = txDelegate;
            this.options = options;
            this.options.rootFilter += OnOptionsChanged;
        }

        private static void Enqueue(TxManager manager)
        {
            PriroraAssert.Assert(manager != null);

            // A manager that is already waiting is not added twice. The check and the add are
            // separate steps.
            if (!queue.Contains(manager))
            {
                queue.Add(manager);
            }
        }

        /// <summary>
        /// Processes the queued TxManagers; an exception from one is logged and the next is processed.
        /// </summary>
        static void ProcessQueue()
        {
            ThreadManager.Add();

            try
            {
                // GetConsumingEnumerable blocks while the queue is empty. An exception thrown by
                // any Process call is logged and the thread moves on to the next manager.
                while (true)
                {
                    foreach (var txManager in queue.GetConsumingEnumerable())
                    {
                        PriroraAssert.Assert(txManager != null);
                        try
                        {
                            txManager.Process();
                        }
                        catch (Exception ex)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "TxManager.Process encountered unhandled exception: {0}", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Critical, 0,
                    "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
            }
        }

        /// <summary>
        /// Called when the options signal that there are component states to send.
        /// </summary>
        private void OnOptionsChanged(object sender, EventArgs e)
        {
            // New states are pending, so any idle check is cancelled before queuing.
            StopAutoValidateTimer();

            Enqueue(this);
        }

        /// <summary>
        /// True if it has been sufficiently long enough since the last transmission of this instance.
        /// </summary>
        public bool IntervalElapsed
        {
            get
            {
                var timestamp = Stopwatch.GetTimestamp();
                return timestamp >= nextTransmitTimestamp;
            }
        }

        /// <summary>
        /// Given a duration in ms, will return the number of ticks of the stopwatch.
        /// </summary>
        private long MsToTicks(uint milliseconds)
        {
            if (milliseconds == 0)
            {
                return 0;
            }
            else
            {
                // For example, 250 ms at a Frequency of 10,000,000 gives 2,500,000 ticks.
                return (long)Math.Floor(milliseconds / 1000d * Stopwatch.Frequency);
            }
        }

        /// <summary>
        /// Given a time estimate in ms, update the interval time between processing of this instance.
        /// </summary>
        private void UpdateInterval(uint milliseconds)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", milliseconds);
            var ticks = MsToTicks(milliseconds);
            // The next send waits for this batch's estimated cost to pass. A cost of 0 allows the
            // next send at once.
            nextTransmitTimestamp = Stopwatch.GetTimestamp() + ticks;
        }

        private void Process()
        {
            if (disposed)
            {
                return; //Don't send anything after we've been disposed.
            }

            // If the manager cannot send yet, it goes back in the queue, so the thread keeps
            // polling it until every condition holds.
            if (!txDelegate.ReadyToTransmit() || ((IBuffersTxComponentStates)this).IsBuffering || !IntervalElapsed)
            {
                StopAutoValidateTimer();
                Enqueue(this);
                return;
            }

            Arguments arguments = options.EnableContext(64);
            // An empty batch returns without re-queuing and without starting the idle timer.
            if (arguments.ParameterStates.Length == 0)
            {
                return; //Don't send empty packets
            }

            trace.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);

            // On failure the interval is left unchanged, so the next batch may go out immediately.
            if (!txDelegate.TransmitArguments(arguments))
            {
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                uint totalCostMs = 0;

                foreach (var stateCollection in arguments.ParameterStates)
                {
                    var parameterId = stateCollection.ParameterId;
                    // The cost is the parameter's per-state cost times its state count. For
                    // example, 5 ms with 4 states gives 20 ms. The uint sum wraps on overflow.
                    var costMs = parameterId.CalculateWorkCostInMs() * (uint) stateCollection.States.Count();

                    trace.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", stateCollection.States.Count(), parameterId, costMs);
                    
                    totalCostMs += costMs;
                }

                UpdateInterval(totalCostMs);
            }

            // If more work is pending the manager stays queued; otherwise it is idle and arms the
            // bulk status check.
            if (options.AttachDrive())
            {
                Enqueue(this);
            }
            else
            {
                StartAutoValidateTimer();
            }
        }

        private void StopAutoValidateTimer()
        {
            lock (timerLock)
            {
                var timer = autoValidateTimer;
                if (timer == null)
                {
                    return;
                }
                timer.Dispose();
            }
        }

        private void StartAutoValidateTimer()
        {
            if(!autoValidate)
            {
                return;
            }

            lock (timerLock)
            {
                StopAutoValidateTimer();
                // A period of -1 makes the timer fire once after the delay.
                autoValidateTimer = new System.Threading.Timer(OnAutoValidateTimer, null, autoValidateDelayMs, -1);
            }
        }

        /// <summary>
        /// Called when nothing has been sent for the auto validation delay; requests a bulk update of the device unless buffering.
        /// </summary>
        private void OnAutoValidateTimer(object state)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateDelayMs);

            // Buffering is checked when the timer fires, so buffering that started after the timer
            // was armed suppresses the request.
            if (!((IBuffersTxComponentStates)this).IsBuffering)
            {
                txDelegate.TryValidate();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Unsubscribes from the options and marks this instance as disposed.
        /// </summary>
        /// <param name="disposing"> Whether or not called due to the Dispose method </param>
        private void Dispose(bool disposing)
        {
            try
            {
                // The manager unsubscribes only once. The disposed flag is set even if
                // unsubscribing throws, and Process then ignores any queued entries.
                if (!disposed & disposing)
                {
                    options.rootFilter -= OnOptionsChanged;
                    StopAutoValidateTimer();
                }
            }
            finally
            {
                disposed = true;
            }
        }

        #region Test

        /// <summary>
        /// The delay is static, so changing it affects every instance and only timers armed
        /// afterwards.
        /// </summary>
        internal static void SetAutoValidateDelay(uint milliseconds) { autoValidateDelayMs = milliseconds; }
        internal static uint GetAutoValidateDelay() { return autoValidateDelayMs; }

        #endregion

        #region IBuffersTxParameter
        bool IBuffersTxComponentStates.IsBuffering
        {
            get
            {
                lock (bufferingLock)
                {
                    // Buffering lasts while at least one object is registered.
                    return bufferingObjects.Count != 0;
                }
            }
        }

        bool IBuffersTxComponentStates.StartBuffering(object bufferingObject)
        {
            lock (bufferingLock)
            {
                // Starting to buffer cancels a pending idle check. It returns false if the object
                // was already registered.
                StopAutoValidateTimer();
                return bufferingObjects.Add(bufferingObject);
            }
        }

        bool IBuffersTxComponentStates.StopBuffering(object bufferingObject)
        {
            lock (bufferingLock)
            {
                // Removing an object does not enqueue the manager, so sending resumes through an
                // existing queue entry or the next options change.
                if (!bufferingObjects.Remove(bufferingObject))
                {
                    return false; // last signalled buffering object was something else
                }
            }

            return true;
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            // Disabling stops new timers from being armed. A timer that is already running still
            // fires.
            autoValidate = enabled;
        }
        #endregion IBuffersTxParameter
    }
}
