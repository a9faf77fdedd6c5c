/*
 * Paces the sending of batched component states from a ControlHelper through an
 * ITxManagerDelegate, using one static background thread that drains a queue of managers. A
 * batcher change event stops the auto-validate timer and queues the manager, and the thread then
 * calls ProcessBatch. ProcessBatch queues the manager again while the delegate is not ready, any
 * owner is buffering, or the pacing delay has not passed. After a send, the next allowed send time
 * moves forward by the summed work cost. If RemoveWindow returns true the manager is queued again;
 * otherwise a one-shot timer is armed that asks the delegate to validate.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace WelveZo.Device
{
    internal sealed class ConditionType : System.IDisposable, IBuffersTxComponentStates
    {
        private static readonly TraceSource Trace = new SeverityTraceSource("WelveZo.Device.TxManager");
        private const string ThreadName = "WelveZo.Device.TxManager.ThreadCallback";

        /// <summary>
        /// One FIFO queue shared by every instance and consumed only by the thread started in the
        /// static constructor.
        /// </summary>
        private static readonly BlockingCollection<ConditionType> Queue = new BlockingCollection<ConditionType>(new ConcurrentQueue<ConditionType>());

        private readonly ControlHelper batcher;
        private readonly ITxManagerDelegate txDelegate;

        /// <summary>
        /// Stopwatch tick value before which no batch is sent; it starts at 0, so the first batch
        /// is not held back.
        /// </summary>
        private long nextTransmitTimestamp;
        private bool disposed;

        /// <summary>
        /// Each owner is counted once, and IsBuffering stays true until every owner has stopped
        /// buffering.
        /// </summary>
        private readonly HashSet<object> bufferingOwners = new HashSet<object>();
        private readonly object bufferingLock = new object();
        /// <summary>
        /// Static, so a change through ClosePciture applies to the timers of all instances started
        /// afterwards.
        /// </summary>
        private static uint autoValidateDelayMs = 2000u;
        private System.Threading.Timer autoValidateTimer;
        private bool autoValidateEnabled = true;

        private readonly object timerLock = new object();

        /// <summary>
        /// Runs once per type, so all managers share a single consumer thread; being a background
        /// thread, it does not keep the process alive.
        /// </summary>
        static ConditionType()
        {
            Thread thread = new Thread(ProcessQueue)
            {
                Name = ThreadName,
                IsBackground = true,
            };

            ThreadManager.Add(thread);
            thread.Start();
        }

        public ConditionType(ControlHelper parentTimer, ITxManagerDelegate categoryMap)
        {
            PriroraAssert.Assert(parentTimer != null);
            PriroraAssert.Assert(categoryMap != null);

            this.txDelegate = categoryMap;
            this.batcher = parentTimer;

            this.batcher.messageCollection += this.OnBatcherChanged;
        }

        /// <summary>
        /// A manager that is already waiting is not added again, so several change events before
        /// processing lead to one ProcessBatch call.
        /// </summary>
        private static void Enqueue(ConditionType manager)
        {
            PriroraAssert.Assert(manager != null);

            if (!Queue.Contains(manager))
            {
                Queue.Add(manager);
            }
        }

        private static void ProcessQueue()
        {
            ThreadManager.Add((string)null);

            try
            {
                // The outer loop restarts consumption if the enumerable ever completes. An
                // exception from one manager is logged and consumption continues.
                while (true)
                {
                    foreach (ConditionType manager in Queue.GetConsumingEnumerable())
                    {
                        PriroraAssert.Assert(manager != null);
                        try
                        {
                            manager.ProcessBatch();
                        }
                        catch (System.Exception ex)
                        {
                            Trace.TraceEvent(TraceEventType.Error, 0, "TxManager.ProcessQueue manager processing failed: {0}", ex);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Critical, 0, "TxManager.ProcessQueue encountered unhandled exception: {0}", ex);
            }
        }

        /// <summary>
        /// A pending validation is cancelled because new batcher data is now waiting to be sent.
        /// </summary>
        private void OnBatcherChanged(object sender, System.EventArgs e)
        {
            this.StopAutoValidateTimer();
            Enqueue(this);
        }

        /// <summary>
        /// True once the current Stopwatch time has reached the time set by UpdateIntervalTime.
        /// </summary>
        public bool CopyEditor
        {
            get
            {
                return Stopwatch.GetTimestamp() >= this.nextTransmitTimestamp;
            }
        }

        /// <summary>
        /// Converts milliseconds to Stopwatch ticks, rounding down; for example, 250 ms at a
        /// Frequency of 10,000,000 gives 0.25 × 10,000,000 = 2,500,000 ticks.
        /// </summary>
        private long MsToTicks(uint milliseconds)
        {
            if (milliseconds == 0u)
            {
                return 0l;
            }

            return (long)System.Math.Floor((double)milliseconds / 1000d * Stopwatch.Frequency);
        }

        private void UpdateIntervalTime(uint intervalMs)
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Updating interval time with {0} ms.", intervalMs);

            long ticks = this.MsToTicks(intervalMs);
            this.nextTransmitTimestamp = Stopwatch.GetTimestamp() + ticks;
        }

        private void ProcessBatch()
        {
            if (this.disposed)
            {
                return;
            }

            // Each requeue makes the worker thread test this manager again later, so a send is
            // attempted once all three conditions allow it.
            if (!this.txDelegate.ReadyToTransmit()
                || ((IBuffersTxComponentStates)this).IsBuffering
                || !this.CopyEditor)
            {
                this.StopAutoValidateTimer();
                Enqueue(this);
                return;
            }

            Arguments arguments = this.batcher.DetachPage(64);

            // An empty page returns without queuing again or arming the timer; only a later change
            // event queues the manager again.
            if (arguments.ParameterStates.Length == 0)
            {
                return;
            }

            Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} Component States to Send.", arguments.ParameterStates.Length);
            if (!this.txDelegate.TransmitArguments(arguments))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Failed to send Component States.");
            }
            else
            {
                // Cost is the per-state work cost times the number of states; for example, 5 ms ×
                // 3 states plus 2 ms × 1 state gives 17 ms before the next send.
                uint totalCostMs = 0u;
                foreach (ParameterStateCollection collection in arguments.ParameterStates)
                {
                    ParameterId parameterId = collection.ParameterId;
                    uint costMs = parameterId.CalculateWorkCostInMs() * (uint)collection.States.Count();
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} {1}(s) ({2} ms).", collection.States.Count(), parameterId, costMs);
                    totalCostMs += costMs;
                }

                this.UpdateIntervalTime(totalCostMs);
            }

            // When RemoveWindow returns true, the manager is queued again instead of arming the
            // validation timer.
            if (this.batcher.RemoveWindow())
            {
                Enqueue(this);
                return;
            }

            this.StartAutoValidateTimer();
        }

        private void StopAutoValidateTimer()
        {
            lock (this.timerLock)
            {
                if (this.autoValidateTimer == null)
                {
                    return;
                }
                this.autoValidateTimer.Dispose();
            }
        }

        private void StartAutoValidateTimer()
        {
            if (!this.autoValidateEnabled)
            {
                return;
            }

            lock (this.timerLock)
            {
                // The nested call takes the same Monitor lock again, which is allowed, so the old
                // timer is disposed before it is replaced.
                this.StopAutoValidateTimer();
                // A due time of autoValidateDelayMs with an Infinite period makes the callback
                // fire once.
                this.autoValidateTimer = new System.Threading.Timer(
                    this.OnAutoValidateTimer, 
                    null, 
                    (long)autoValidateDelayMs,
                    System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so a buffering owner added since the timer was armed still
        /// suppresses validation.
        /// </summary>
        private void OnAutoValidateTimer(object state)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "AutoValidation: TxBatcher empty for {0}ms, requesting bulk status.", autoValidateDelayMs);
            if (!((IBuffersTxComponentStates)this).IsBuffering)
            {
                this.txDelegate.TryValidate();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                // Unsubscribing stops further enqueues; setting disposed in finally makes
                // ProcessBatch ignore this manager even if cleanup throws.
                if (!this.disposed & disposing)
                {
                    this.batcher.messageCollection -= this.OnBatcherChanged;
                    this.StopAutoValidateTimer();
                }
            }
            finally
            {
                this.disposed = true;
            }
        }

        internal static void ClosePciture(uint parentTimer)
        {
            autoValidateDelayMs = parentTimer;
        }

        internal static uint EditTreeNode()
        {
            return autoValidateDelayMs;
        }

        /// <summary>
        /// True while at least one owner is registered; checked under the lock because owners
        /// change from other threads.
        /// </summary>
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
        /// <summary>
        /// Returns false when the owner is already registered; the timer is stopped in either case.
        /// </summary>
        bool IBuffersTxComponentStates.StartBuffering(object parentTimer)
        {
            lock (bufferingLock)
            {
                this.StopAutoValidateTimer();
                return this.bufferingOwners.Add(parentTimer);
            }
        }
        /// <summary>
        /// Returns false when the owner was not registered.
        /// </summary>
        bool IBuffersTxComponentStates.StopBuffering(object parentTimer)
        {
            lock (bufferingLock)
            {
                if (!this.bufferingOwners.Remove(parentTimer))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Read only by StartAutoValidateTimer, so disabling this does not cancel a timer that is
        /// already armed.
        /// </summary>
        void IBuffersTxComponentStates.SetAutoValidateDevice(bool parentTimer)
        {
            this.autoValidateEnabled = parentTimer;
        }
    }
}
