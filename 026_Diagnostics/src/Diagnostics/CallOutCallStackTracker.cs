using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Diagnostics
{
    /// <summary>
    /// Records the call stacks at which Dispatcher operations matching a
    /// tracked method are posted.
    /// </summary>
    internal class CallOutCallStackTracker
    {
        #region Public constructors

        /// <summary>
        /// Creates a new tracker for the given method.
        /// </summary>
        /// <param name="method">Method to track.</param>
        public CallOutCallStackTracker(DispatcherOperationFilter method)
        {
            _method = method;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Method to track.
        /// </summary>
        private DispatcherOperationFilter Method
        {
            get { return _method; }
        }

        /// <summary>
        /// All stack traces of call outs to the method being tracked.
        /// </summary>
        public IEnumerable<StackTrace> SampleStackTraces
        {
            get
            {
                lock (_callOutList)
                {
                    // A copy is returned so callers can enumerate it while new call outs are still
                    // being recorded.
                    return _callOutList.ToArray();
                }
            }
        }

        #endregion

        #region Public virtual methods

        /// <summary>
        /// Records the current call stack if the posted operation matches
        /// the method this tracker is tracking.
        /// </summary>
        /// <param name="operationInfo">Operation that was just posted.</param>
        public virtual void OnOperationPosted(DispatcherOperationInfo operationInfo)
        {
            if (Method(operationInfo))
            {
                RecordCallOut();
            }
        }

        /// <summary>
        /// Post-operation callout hook (overwrite this when deriving from
        /// this class if you need this functionality).  Called when
        /// the provided operation has completed or was aborted.
        /// </summary>
        /// <param name="operationInfo">Ended operation.</param>
        public virtual void OnOperationEnded(DispatcherOperationInfo operationInfo)
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Records the current call stack as a call out of the method being
        /// tracked.
        /// </summary>
        private void RecordCallOut()
        {
            lock (_callOutList)
            {
                // A new StackTrace taken here captures the current thread's stack, which is the
                // posting code during OnOperationPosted.
                _callOutList.Add(new System.Diagnostics.StackTrace());
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Number of times the method being tracked has been sampled in a call
        /// stack.
        /// </summary>
        public int HitCount
        {
            get
            {
                lock (_callOutList)
                {
                    return _callOutList.Count;
                }
            }
        }

        #endregion

        /// <summary>
        /// Clears all the stack traces of call outs to the method being tracked.
        /// </summary>
        public void Clear()
        {
            lock (_callOutList)
            {
                _callOutList.Clear();
            }
        }

        /// <summary>
        /// Provides a dump string for this object.
        /// </summary>
        /// <returns>Object string dump as described.</returns>
        public override string ToString()
        {
            return $"Operations monitor [hitcount: {this.HitCount}]";
        }


        #region Private data

        private readonly List<StackTrace> _callOutList =
            new List<StackTrace>();

        private readonly DispatcherOperationFilter _method;

        #endregion
    }
}
