using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    /// <summary>
    ///     Sends device parameters to a Dante device in the order they are requested.
    /// </summary>
    /// <remarks>
    ///     Each device owns one TxManager. A single background thread processes all queued managers.
    ///     After a batch has been sent, further transmission waits for the estimated work time of the
    ///     device; when nothing is left to send, the device can be validated automatically.
    /// </remarks>
    sealed class TxManager : IDisposable, IBuffersTxComponentStates
    {
        private static readonly TraceSource traceSource = new SeverityTraceSource("WelveZo.Device.TxManager");
        const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>Managers waiting to be processed by the queue thread.</summary>
        static readonly BlockingCollection<TxManager> queue = new BlockingCollection<TxManager>(new ConcurrentQueue<TxManager>());

        /// <summary>The device this manager transmits for.</summary>
        private readonly TxStateCache device;

        /// <summary>Abstraction layer for communicating consistently with any device.</summary>
        private readonly PRIRORA.WelveZo.Device.ITxManagerDelegate txDelegate;

        /// <summary>
        ///     Stopwatch timestamp before which no further batch is sent, so the device
        ///     has time to process the previous one.
        /// </summary>
        private long nextTransmitTime;

        /// <summary>True once this instance has been disposed.</summary>
        private bool disposed;

        /// <summary>Hold the autoValidateTimer expiration time in milliseconds.</summary>
        private static uint autoValidateTimeout;

        /// <summary>Timer that triggers request to automatically validate DanteDevice, <see cref="ITxManagerDelegate.TryValidate" />.</summary>
        private Timer autoValidateTimer;

        static TxManager()
        {
            autoValidateTimeout = 2000;

            var thread = new Thread(ProcessQueue)
                              {
                                  Name = ThreadName,
                                  IsBackground = true
                              };

            ThreadManager.Add(thread);
            thread.Start();
        }

        private readonly HashSet<object> bufferingOwners = new HashSet<object>();
        private readonly object bufferingLock = new object();

        private readonly object timerLock = new object();

        private bool autoValidateDevice = true;

        /// <summary>
        /// Instance which manages the transmit queue for the device. 
		/// </summary>
		/// <param name="owner">Device which owns this TxManager instance. Cannot be null.</param>
		/// <param name="transmitDelegate">Delegate for transmit communications. Cannot be null.</param>
        public TxManager(TxStateCache owner, PRIRORA.WelveZo.Device.ITxManagerDelegate transmitDelegate)
        {
			// asserts that the parameters aren't null, which would likely crash in this constructor anyway:
			PriroraAssert.Assert(owner != null);
			PriroraAssert.Assert(transmitDelegate != null);
			
            txDelegate = transmitDelegate;
			device = owner;

            device.tffBufferChanged += OnDeviceInvalidated;
        }

        private static void Enqueue(TxManager manager)
        {
        	PriroraAssert.Assert(manager != null);
				
            // This check keeps a manager from being queued twice. Because the check and the Add
            // are separate steps, two threads could both pass the check at the same moment.
            if (!queue.Contains(manager))
            {
                queue.Add(manager);
            }
        }
		
        /// <summary>
        ///     Thread body.  Waits forever for something to appear in the queue, and sends it
        ///     to the device.
        /// </summary>
        private static void ProcessQueue()
        {
            // An exception thrown by one manager logs a critical event, and the shared thread
            // carries on with the next manager in the queue.
            ThreadManager.Add((string)null);

            try
            {
                while (true)
                {
                    foreach (var manager in queue.GetConsumingEnumerable())
                    {
                    	PriroraAssert.Assert(manager != null);
                        try
                        {
                            manager.ProcessTransmit();
                        }
                        catch (Exception ex)
                        {
                            traceSource.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
            }
        }

        /// <summary>
        ///     Called when the device this manager is attached to has been deemed invalid (removed).
        /// </summary>
        private void OnDeviceInvalidated(object sender, EventArgs e)
        {
            StopAutoValidateTimer();
            // The manager is queued so the worker runs it once more. After invalidation it may
            // send, or be requeued, depending on the state of the delegate and the device.
            Enqueue(this);
        }

        /// <summary>
        ///     Indicates if the command window has timed out or not.
        /// </summary>
        public bool IntervalElapsed
        {
            get { return Stopwatch.GetTimestamp() >= nextTransmitTime; }
        }

        private long MillisecondsToTicks(UInt32 milliseconds)
        {
            if(milliseconds == 0) return 0;

            // For example, 250 ms at a frequency of 10,000,000 gives 2,500,000 ticks. Zero skips
            // the arithmetic and makes the device ready again at once.
            return (long)Math.Floor(milliseconds / 1000.0 * Stopwatch.Frequency);
        }

        private void UpdateInterval(UInt32 milliseconds)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", milliseconds);
            var ticks = MillisecondsToTicks(milliseconds);
            // This is an absolute timestamp compared in IntervalElapsed. It is written only by the
            // worker thread.
            nextTransmitTime = (Stopwatch.GetTimestamp() + ticks);
        }

        private void ProcessTransmit()
        {
            if (disposed) return;

            #region Checking the Communications

            // A manager that is not ready goes straight back onto the queue, so the worker keeps
            // spinning on it until the delegate is ready, buffering stops and the interval has
            // passed. Its timer is stopped so that no validation starts while it waits.
            if (!txDelegate.ReadyToTransmit() || ((IBuffersTxComponentStates)this).IsBuffering || !IntervalElapsed)
            {
                StopAutoValidateTimer();
                Enqueue(this);
                return;
            }

            #endregion

            // At most 64 states are taken per batch. Anything left over is sent after the device
            // interval has passed.
            var arguments = device.PullBufferedStates(64);

            // With nothing to send, the method returns without requeueing and without starting the
            // timer.
            if (arguments.ParameterStates.Length == 0) return;

            #region Send the Parameters!

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);

            if (!txDelegate.TransmitArguments(arguments))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                var totalCost = 0u;

                foreach (var collection in arguments.ParameterStates)
                {
                    var parameterId = collection.ParameterId;
                    // The cost is the per-parameter cost multiplied by the number of states. For
                    // example, 3 states at 20 ms give 60 ms. The total is a uint and wraps on
                    // overflow.
                    var cost = parameterId.CalculateWorkCostInMs() * (UInt32)collection.States.Count();
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", collection.States.Count(), parameterId, cost);
                    totalCost += cost;
                }

                #region Hold off further transmission until the device has processed this batch.

                // The interval is updated only after a successful send. After a failed send, the
                // previous interval is kept.
                UpdateInterval(totalCost);

                #endregion
            }

            #endregion

            // When the device reports more work, the manager is requeued. Otherwise, the
            // auto-validate timer is armed.
            if (device.HasBufferedStates()) Enqueue(this);
            else StartAutoValidateTimer();
        }

        private void StopAutoValidateTimer()
        {
            lock (timerLock)
            {
                // The disposed timer reference is kept. Start replaces it under the same lock,
                // which the thread already holds there because the lock is reentrant.
                autoValidateTimer?.Dispose();
            }
        }

        private void StartAutoValidateTimer()
        {
            if (!autoValidateDevice) return;

            lock (timerLock)
            {
                StopAutoValidateTimer();
                // This is a one-shot timer that fires autoValidateTimeout ms after the device went
                // idle.
                autoValidateTimer = new Timer(OnAutoValidateTimer, null, autoValidateTimeout, Timeout.Infinite);
            }
        }

        private void OnAutoValidateTimer(object state)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateTimeout);

            // Buffering can begin between arming the timer and firing it, so the check is repeated
            // here.
            if (!((IBuffersTxComponentStates)this).IsBuffering)
                txDelegate.TryValidate();
        }

        /// <summary>
        ///     Detaches this TxManager from its device; queued work for it is skipped afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///     Detaches from the device and marks this instance as disposed.
        /// </summary>
        /// <param name="disposing"><strong>True</strong> when called through the public Dispose method.</param>
        private void Dispose(bool disposing)
        {
            try
            {
                // The event is detached only once. Disposed is set even if detaching throws, so
                // any queued work for this manager is then skipped.
                if (!disposed && disposing)
                {
                    device.tffBufferChanged -= OnDeviceInvalidated;
                    StopAutoValidateTimer();
                }
            }
            finally
            {
                disposed = true;
            }
        }

        #region Manage the state of: isBuffering, validateOnBufferComplete and autoValidateDevice

        /// <summary>True while at least one owner has requested buffering.</summary>
        bool IBuffersTxComponentStates.IsBuffering
        {
            get
            {
                lock (bufferingLock)
                {
                    return bufferingOwners.Count != 0;
                }
            }
        }

        bool IBuffersTxComponentStates.StartBuffering(Object owner)
        {
            lock (bufferingLock)
            {
                StopAutoValidateTimer();
                // This returns false if the owner is already buffering. One Stop call releases an
                // owner however many times it started.
                return bufferingOwners.Add(owner);
            }
        }

        bool IBuffersTxComponentStates.StopBuffering(Object owner)
        {
            lock (bufferingLock)
            {
                // Unknown owners return false. Stopping does not requeue the manager, so sending
                // resumes only the next time something enqueues it.
                if (!bufferingOwners.Remove(owner)) return false;
            }

            return true;
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            autoValidateDevice = enabled;
        }

        /// <summary>Sets the timeout for the autoValidateTimer in milliseconds.</summary>
        internal static void SetAutoValidateTimeout(UInt32 timeout)
        {
            autoValidateTimeout = timeout;
        }

        /// <summary>Retrieves the timeout for the autoValidateTimer in milliseconds.</summary>
        internal static UInt32 GetAutoValidateTimeout()
        {
            return autoValidateTimeout;
        }

        #endregion
    }
}
