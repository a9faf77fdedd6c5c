namespace WelveZo.Device {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// This class will batch the fast transmission requests up into a slower rate <see cref="ITxManagerDelegate.TransmitArguments"/>
    /// message to the DANTE Conmon.  It also watches all <see cref="IBuffersTxComponentStates.StartBuffering"/> which
    /// can be used to synchronize a batch of sets without batching up the components.
    /// </summary>
    internal sealed class TxManager : IDisposable, IBuffersTxComponentStates {
        private static readonly TraceSource traceSource = new SeverityTraceSource("WelveZo.Device.TxManager");
        private const           string      ThreadName  = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// used to create a global queue to avoid maxing out support threads
        /// </summary>
        private static readonly BlockingCollection<TxManager> queue
            = new BlockingCollection<TxManager>(new ConcurrentQueue<TxManager>());

        private readonly TextFileDesigner    batcher;
        private readonly ITxManagerDelegate  txDelegate;
        private          long                nextTransmitTimestamp;
        private          bool                disposed;
        private readonly HashSet<object> bufferingMessages = new HashSet<object>();
        private readonly object          bufferingLock = new object();
        private          bool                autoValidate          = true;
        private readonly object          timerLock  = new object();
        private static uint                  autoValidateDelayMs               = 2000;
        private          Timer               autoValidateTimer;

        /// <summary>
        /// Starts the shared queue thread once per process, as a background thread so it does not
        /// keep the process alive.
        /// </summary>
        static TxManager() {
            Thread queueHandler = new Thread(ProcessQueue)
            {
                Name         = ThreadName,
                IsBackground = true,
            };
            ThreadManager.Add(queueHandler);
            queueHandler.Start();
        }

        public TxManager(TextFileDesigner batcher, ITxManagerDelegate txDelegate) {
            PriroraAssert.Assert(batcher != null);
            PriroraAssert.Assert(txDelegate != null);
            this.txDelegate  = txDelegate;
            this.batcher = batcher;

            //every time txbatcher sees a change put it into the queue to be
            //processed and sent to Dante.
            this.batcher.dataList += OnBatcherChanged;
        }
        private static void Enqueue(TxManager manager) {
            PriroraAssert.Assert(manager != null);
            //only add if it doesn't already exist.
            if (!queue.Contains(manager)) {
                queue.Add(manager);
            }
        }

        private static void ProcessQueue() {
            ThreadManager.Add();
            try {
                while (true) {
                    // One shared background thread serves every TxManager, so a slow Transmit
                    // delays all devices.
                    foreach (TxManager manager in queue.GetConsumingEnumerable()) {
                        PriroraAssert.Assert(manager != null);
                        try {
                            manager.Transmit();
                        } catch (Exception e) {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "TxManager.Transmit encountered unhandled exception: {0}", e);
                        }
                    }
                }
            } catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", e);
            }
        }
        private void OnBatcherChanged(object sender, EventArgs e) {
            // A new change means the batcher is not idle, so any pending bulk status request is
            // dropped.
            CancelAutoValidate();
            Enqueue(this);
        }

        /// <summary>Property to allow blocking while Dante is busy.</summary>
        public bool CanTransmit => Stopwatch.GetTimestamp() >= nextTransmitTimestamp;

        /// <summary>
        /// Converts a wait time in milliseconds into Stopwatch ticks.
        /// </summary>
        /// <param name="milliseconds">Time in milliseconds to wait</param>
        /// <returns>Number of Stopwatch ticks before another message may be sent</returns>
        private long MillisecondsToTicks(uint milliseconds) {
            if (milliseconds == 0) {
                return 0;
            }
            // Example: 40 ms with a 10,000,000 Hz Stopwatch gives 0.04 × 10,000,000 = 400,000
            // ticks; the result is rounded down.
            return (long)Math.Floor(milliseconds / 1000.0 * Stopwatch.Frequency);
        }

        /// <summary>
        /// Reduce blocking (post-message) due to estimate of Tx processing time by the device
        /// </summary>
        /// <param name="workTimeMs">Work time estimate in milliseconds from all Tx messages</param>
        private void UpdateInterval(uint workTimeMs) {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", workTimeMs);
            var interval = MillisecondsToTicks(workTimeMs);
            nextTransmitTimestamp = Stopwatch.GetTimestamp() + interval;
        }

        /// <summary>
        /// This function controls interval between transmission messages.
        /// </summary>
        private void Transmit() {
            if (disposed) {
                // Disposed.
                return;
            }
            // If transmission requests the transmitter to be blocked, enqueue an immediate retry (if not already scheduled).
            // retry will block for the minimum time before Dante can receive data again.
            if (!txDelegate.ReadyToTransmit() || ((IBuffersTxComponentStates)this).IsBuffering || !CanTransmit) {
                CancelAutoValidate();
                Enqueue(this);
                return;
            }

            // Build list of ComponentId/Value pairs and associated data based on current messages in the output buffer
            var txParams = batcher.FindPath(64);
            if (!txParams.ParameterStates.Any()) {
                // Nothing to do.
                return;
            }
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", txParams.ParameterStates.Length);

            // Call the TransmitArguments WelveZo API to tell Dante to update all values in this transmission.
            if (!txDelegate.TransmitArguments(txParams)) {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            } else {
                // Dante might take time to handle the parameters we just sent. Estimate how long that might take,
                // and adjust this method's transmit frequency.
                uint totalWorkMs = 0;
                foreach (var stateCollection in txParams.ParameterStates) {
                    ParameterId parameterId = stateCollection.ParameterId;
                    // Estimated cost scales with the number of states, e.g. a 5 ms parameter with
                    // 8 states adds 40 ms before the next send is allowed.
                    uint      workMs = parameterId.CalculateWorkCostInMs() * (uint)stateCollection.States.Count();

                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", stateCollection.States.Count(), parameterId, workMs);
                    totalWorkMs += workMs;
                }

                // Only a successful send moves the throttle forward; after a failed send the next
                // transmit may go out at once.
                UpdateInterval(totalWorkMs);
            }

            // While the batcher still reports pending work the manager is queued again instead of
            // arming the idle timer.
            if (batcher.GenerateConnection()) {
                Enqueue(this);
                return;
            }
            // Once the batcher is drained, a bulk status check is requested if no further change
            // arrives within the auto-validate delay.
            ScheduleAutoValidate();
        }

        private void CancelAutoValidate() {
            lock (timerLock) {
                Timer timer = autoValidateTimer;
                if (timer == null)
                    return;
                timer.Dispose();
            }
        }

        private void ScheduleAutoValidate() {
            if (!autoValidate) {
                // Automatic Bulk Update of Parameters disabled.
                return;
            }

            // Replacing the timer under the lock keeps at most one auto-validate timer alive; the
            // -1 period makes it fire once.
            lock (timerLock) {
                CancelAutoValidate();
                autoValidateTimer = new Timer(OnAutoValidate,
                    null,
                    autoValidateDelayMs,
                    -1);
            }
        }

        private void OnAutoValidate(object state) {
            traceSource.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateDelayMs);
            // The bulk status request is skipped while any message is buffering.
            if (!((IBuffersTxComponentStates)this).IsBuffering) {
                txDelegate.TryValidate();
            }
        }

        /// <summary>
        /// Stops the watchers on the batcher.
        /// </summary>
        public void Dispose() => Dispose(true);

        private void Dispose(bool disposing) {
            try {
                this.batcher.dataList -= this.OnBatcherChanged;
                this.CancelAutoValidate();
            } finally {
                // Set in finally so Transmit stops even if unsubscribing throws; queued entries
                // still reach Transmit and return early.
                disposed = true;
            }
        }


        /// <summary>
        /// Static, so the delay applies to every manager, including timers scheduled afterwards.
        /// </summary>
        internal static void SetAutoValidateDelay(uint delayMs) {
            autoValidateDelayMs = delayMs;
        }

        internal static uint GetAutoValidateDelay() => autoValidateDelayMs;

        #region Implementation of IBuffersTxComponentStates

        bool IBuffersTxComponentStates.IsBuffering {
            get {
                lock (bufferingLock) {
                    return bufferingMessages.Count != 0;
                }
            }
        }
        /// <summary>
        /// This method is designed to allow batching set messages, but not the
        /// transmit of the message. This method allows sets to be batched up without
        /// disabling the auto-timer. It will allow a batch of set messages to be sent in response
        /// to <paramref name="message"/>
        /// </summary>
        /// <param name="message">The message that indicated to the source of the message that it should <see cref="IBuffersTxComponentStates.StopBuffering"/></param>
        bool IBuffersTxComponentStates.StartBuffering(object message) {
            lock (bufferingLock) {
                CancelAutoValidate();
                // Returns false if the same message is already buffering; each message counts
                // once, so one StopBuffering releases it.
                return bufferingMessages.Add(message);
            }
        }

        bool IBuffersTxComponentStates.StopBuffering(object message) {
            lock (bufferingLock) {
                // Return false, if the message not buffered.
                var removed = bufferingMessages.Remove(message);
                // Stopping an unknown message reports false and leaves other buffering messages in
                // place.
                if (!removed) {
                    return false;
                }
            }
            return true;
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled) {
            autoValidate = enabled;
        }

        #endregion

    }
}
