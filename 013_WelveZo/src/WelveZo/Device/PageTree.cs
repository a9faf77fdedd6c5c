namespace WelveZo.Device
{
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

    /// <summary>
    /// Buffers component states for transmission control.
    /// </summary>
    internal sealed class PageTree : IDisposable, IBuffersTxComponentStates
    {
        #region Fields

        private static readonly TraceSource Trace = new SeverityTraceSource("WelveZo.Device.TxManager");

        /// <summary>
        /// The thread name
        /// </summary>
        private const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// The thread queue
        /// </summary>
        private static readonly BlockingCollection<PageTree> ThreadQueue = new BlockingCollection<PageTree>(new ConcurrentQueue<PageTree>());

        /// <summary>
        /// Device to use to transmit component states
        /// </summary>
        private readonly ImageType device;

        /// <summary>
        /// The delegate which transmits the component states and validates the device
        /// </summary>
        private readonly ITxManagerDelegate txDelegate;

        private readonly HashSet<object> bufferingOwners = new HashSet<object>();
        private readonly object bufferingLock = new object();
        private long nextTransmitTimestamp;
        private bool disposed;
        private bool autoValidate = true;
        private readonly object timerLock = new object();
        private Timer timer;

        private static uint autoValidationInterval = 2000;

        #endregion Fields

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive at exit.
        /// </summary>
        static PageTree()
        {
            var thread = new Thread(ThreadCallback)
            {
                Name = ThreadName,
                IsBackground = true
            };
            ThreadManager.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Adds the component state transmission queue to the thread.
        /// </summary>
        /// <param name="txManager">The device to transmit the component state</param>
        private static void Enqueue(PageTree txManager)
        {
            PriroraAssert.Assert(txManager != null);
            // Contains and Add are separate steps, so a manager already waiting is not queued
            // again. The check and the add are not one atomic step.
            if (!ThreadQueue.Contains(txManager))
            {
                ThreadQueue.Add(txManager);
            }
        }

        /// <summary>
        /// Thread callback which takes component states from the queue and transmits them by the device.
        /// </summary>
        private static void ThreadCallback()
        {
            ThreadManager.Add((string)null);

            try
            {
                // The outer loop only restarts if the consuming enumerable ever completes. An
                // exception from one manager is traced and the loop goes on with the next.
                while (true)
                {
                    foreach (var txManager in ThreadQueue.GetConsumingEnumerable())
                    {
                        PriroraAssert.Assert(txManager != null);
                        try
                        {
                            txManager.ProcessQueue();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
            }
        }

        /// <summary>
        /// Creates the transmission manager for a device.
        /// </summary>
        /// <param name="device">The device to transmit the component states.</param>
        /// <param name="txDelegate">The delegate which transmits the component states.</param>
        public PageTree(ImageType device, ITxManagerDelegate txDelegate)
        {
            PriroraAssert.Assert(device != null);
            PriroraAssert.Assert(txDelegate != null);

            this.txDelegate = txDelegate;
            this.device = device;

            // Each device event cancels the idle timer and queues this manager for a pass.
            this.device.valuesID += this.OnDeviceEvent;
        }

        /// <summary>
        /// Device status event callback handler.
        /// </summary>
        /// <param name="sender">The device that raised the event</param>
        /// <param name="e">The event parameters</param>
        private void OnDeviceEvent(object sender, EventArgs e)
        {
            CancelTimeout();

            Enqueue(this);
        }

        public bool RemoveMenu
        {
            get
            {
                // True once the work-cost wait set by ResetInterval has passed.
                return Stopwatch.GetTimestamp() >= this.nextTransmitTimestamp;
            }
        }

        /// <summary>
        /// Convert one value in ms into a number of timestamp ticks that will elapse in that time.
        /// </summary>
        private long MillisecondsToTicks(uint milliseconds)
        {
            if (milliseconds == 0)
            {
                return (0);
            }
            double ticksPerSecond = Stopwatch.Frequency;
            // Example: 250 ms with a 10,000,000 Hz Stopwatch frequency gives 2,500,000 ticks.
            return (long)Math.Floor(milliseconds / 1000d * ticksPerSecond);
        }

        /// <summary>
        /// Resets the transmission interval timer with work cost (in ms)
        /// </summary>
        /// <param name="workCost">The work cost delay (in ms)</param>
        private void ResetInterval(uint workCost)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", workCost);
            var ticks = this.MillisecondsToTicks(workCost);
            this.nextTransmitTimestamp = Stopwatch.GetTimestamp() + ticks;
        }

        /// <summary>
        /// Processes the component states.
        /// </summary>
        private void ProcessQueue()
        {
            if (this.disposed)
            {
                // The TxController has been disposed
                return;
            }

            // When the device is not ready, the manager is re-queued right away. Because it keeps
            // re-queuing, the worker thread keeps polling until the device is ready.
            if (!this.txDelegate.ReadyToTransmit())
            {
                CancelTimeout();
                Enqueue(this);
                return;
            }

            // While buffering, or while the previous batch's work cost is still running, nothing
            // is sent and the manager is re-queued.
            if (((IBuffersTxComponentStates)this).IsBuffering || !this.RemoveMenu)
            {
                // Postpone to next event
                CancelTimeout();

                Enqueue(this);
                return;
            }

            // Takes at most 64 states from the device per pass.
            var arguments = this.device.SelectAssembly(64);

            // An empty batch returns without starting the idle timer.
            if (arguments.ParameterStates.Length == 0)
            {
                // No component states to process
                return;
            }

            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);

            // On failure the interval is not reset, so the next pass may send at once.
            if (!this.txDelegate.TransmitArguments(arguments))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                // Calculate and set the timeout from the work cost of the sent states
                var totalWorkCost = 0u;
                foreach (var collection in arguments.ParameterStates)
                {
                    var parameterID = collection.ParameterId;
                    // Cost scales with the number of states. Example: 3 states at 20 ms each gives
                    // 60 ms.
                    var workCost = ParameterIdHelpers.CalculateWorkCostInMs(parameterID) * (uint)collection.States.Count();
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", collection.States.Count(), parameterID, workCost);
                    totalWorkCost += workCost;
                }
                ResetInterval(totalWorkCost);
            }

            // More pending states means another pass is queued. Otherwise the idle timer starts
            // the periodic bulk status request.
            if (this.device.PublishVector())
            {
                Enqueue(this);
            }
            else
            {
                StartTimeout();
            }
        }

        /// <summary>
        /// Cancels a previously configured timer
        /// </summary>
        private void CancelTimeout()
        {
            lock (this.timerLock)
            {
                var current = this.timer;
                // The timer field is not cleared after disposal, so calling this again disposes
                // the same timer again.
                current?.Dispose();
            }
        }

        /// <summary>
        /// Starts a new timer to request a bulk status when the queue stays empty
        /// </summary>
        private void StartTimeout()
        {
            if (!this.autoValidate)
            {
                return;
            }

            lock (this.timerLock)
            {
                this.CancelTimeout();
                // The -1 period makes the timer fire once, autoValidationInterval ms after it
                // starts.
                this.timer = new Timer(this.OnTimeout, null, autoValidationInterval, -1);
            }
        }

        /// <summary>
        /// Called when the transmission interval has elapsed. Requests an update for all status.
        /// </summary>
        /// <param name="state">State object created in the Timer constructor. Is always null for this callback.</param>
        private void OnTimeout(object state)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidationInterval);
            // Skips validation while any owner is buffering.
            if (!((IBuffersTxComponentStates)this).IsBuffering)
            {
                this.txDelegate.TryValidate();
            }
        }

        /// <summary>
        /// Called by Dispose which is in the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            // Just forward to Dispose(bool) where the actual destructor code is.
            this.Dispose(true);
        }

        /// <summary>
        /// Disconnects from device.
        /// </summary>
        /// <param name="disposing">True when called from the Dispose function.</param>
        private void Dispose(bool disposing)
        {
            try
            {
                // Only the first Dispose call unsubscribes from the device events.
                if (!this.disposed && disposing)
                {
                    this.device.valuesID -= this.OnDeviceEvent;
                    this.CancelTimeout();
                }
            }
            finally
            {
                // Even if we fail to stop the timer in some way, we must at lest set the flag.
                this.disposed = true;
            }
        }

        /// <summary>
        /// Sets the idle interval for all instances. It applies to timers started after the change.
        /// </summary>
        internal static void SelectServer(uint interval)
        {
            PageTree.autoValidationInterval = interval;
        }

        internal static uint ViewGroup()
        {
            return autoValidationInterval;
        }

        #region IBuffersTxComponentStates implementation

        bool IBuffersTxComponentStates.IsBuffering
        {
            get
            {
                lock (this.bufferingLock)
                {
                    // Buffering lasts as long as at least one owner is registered.
                    return this.bufferingOwners.Count != 0;
                }
            }
        }

        bool IBuffersTxComponentStates.StartBuffering(object owner)
        {
            lock (this.bufferingLock)
            {
                // Gate the messages going out from the device
                // Also, while gating, do not process the queue. DON'T stop the periodic control resync, but don't do it too, cause that won't work together.

                // Gate..
                this.CancelTimeout();
                // Returns false when the owner was already registered. An owner counts only once,
                // no matter how often it starts.
                return this.bufferingOwners.Add(owner);
            }
        }

        bool IBuffersTxComponentStates.StopBuffering(object owner)
        {
            lock (this.bufferingLock)
            {
                // Returns false for an unknown owner. Stopping does not queue a pass, so sending
                // resumes only on the next event or re-queue.
                if (!this.bufferingOwners.Remove(owner))
                {
                    return (false);
                }
            }

            return (true);
        }

        void IBuffersTxComponentStates.SetAutoValidateDevice(bool enabled)
        {
            // Disabling stops new idle timers from starting but does not cancel a timer that is
            // already running.
            this.autoValidate = enabled;
        }

        #endregion IBuffersTxComponentStates implementation
    }
}
