/*
 * Records a stack trace each time its filter accepts a newly posted operation. HitCount and
 * StackTraces report what has been captured so far. All access to the trace list goes through a
 * lock, so posting threads and readers can run at the same time.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Diagnostics
{
    internal class QueueToken
	{
		private readonly DeviceEditor _filter;
        private readonly List<StackTrace> _stackTraces = new List<StackTrace>();

		public QueueToken(DeviceEditor filter)
        {
			_filter = filter;
        }

        // ---- PRIVATE PROPERTY -----------------

        private DeviceEditor Filter { get { return _filter; } }

		public IEnumerable<StackTrace> StackTraces
        {
            get
            {
                lock (_stackTraces)
                {
                    // Returns a copy, so callers can enumerate it while other posts add traces.
                    return _stackTraces.ToArray();
                }
            }
        }

        // ---- PUBLIC METHODS ------------------

		public virtual void OnOperationPosted(ActivitySettings operation)
        {
            // The filter decides per operation; only accepted operations cost a stack capture.
            if (Filter.Invoke(operation))
            {
                RecordStackTrace();
            }
        }

        /// <summary>
        /// Deliberately does nothing here; subclasses can override it to react when a tracked
        /// operation completes or aborts.
        /// </summary>
        public virtual void OnOperationFinished(ActivitySettings operation)
        {
        }

        private void RecordStackTrace()
        {
            lock (_stackTraces)
            {
                // A new StackTrace captures the current call stack, which includes the code that
                // posted the operation.
                _stackTraces.Add(new StackTrace());
            }
        }

        public int HitCount
        {
            get
            {
                lock (_stackTraces)
                {
                    // The hit count equals the number of traces captured, so Clear also resets it
                    // to 0.
                    return _stackTraces.Count;
                }
            }
        }

        public void Clear()
        {
            lock (_stackTraces)
            {
                _stackTraces.Clear();
            }
        }

        public override string ToString()
        {
            return $"Operations monitor [hitcount: {HitCount}]";

        }
    }
}
