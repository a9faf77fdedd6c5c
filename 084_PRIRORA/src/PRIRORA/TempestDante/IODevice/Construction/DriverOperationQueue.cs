/*
 * A process-wide singleton that sends driver operations onto one named UtilsLib.PcActionQueue,
 * logging through a trace source of the same name.
 */
using System;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class DriverOperationQueue
    {
        /// <summary>
        /// Lazy&lt;T&gt; with default settings creates the instance once, thread-safely, on the
        /// first access to Instance.
        /// </summary>
        private static readonly Lazy<DriverOperationQueue> instance = new Lazy<DriverOperationQueue>(() => new DriverOperationQueue());
        private static readonly Severity.SeverityTraceSource log = new Severity.SeverityTraceSource($"{nameof(TempestDante)}.{nameof(IODevice)}.{nameof(Construction)}.{nameof(DriverOperationQueue)}");

        private readonly UtilsLib.PcActionQueue queue = new UtilsLib.PcActionQueue($"{nameof(TempestDante)}.{nameof(IODevice)}.{nameof(Construction)}.{nameof(DriverOperationQueue)}", log);

        private DriverOperationQueue() { }

        public static DriverOperationQueue Instance => instance.Value;

        public void EnqueueAction(Action action)
        {
            // Null actions are checked by the assertion before anything is queued.
            UtilsLib.PriroraAssert.Assert(action != null, $"{nameof(action)} is null");
            queue.EnqueueTask(action);
        }
    }
}
