using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.DisplayNames;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// This is the intermediate class between a Real assigner control and its view model.
    /// </summary>
    public class RealAssignerControlViewModel : AssignerControlViewModel
    {
        #region Private constants

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("RealAssignerControlViewModel", SourceLevels.Warning);
        /// <summary>
        /// One static queue serves every instance, so sends from all controls go out in the order
        /// they were enqueued.
        /// </summary>
        private static readonly PcDataQueue<SetInServerArgs> SetInServerQueue
            = new PcDataQueue<SetInServerArgs>("RealAssignerControlViewModel.SetInServerQueue", TraceSource, ApplySetInServerArgs);
        // minimum interval between Outgoing messages for a given control
        private static readonly long MinimumIntervalBetweenOutgoingMessages
            = StopwatchHelperFunctions.MillisecondsToTimestampTicks((int)Math.Round(12.5));

        #endregion

        #region Constructor/Dispose

        public RealAssignerControlViewModel()
        {
            _value = BuildRealValueViewModel();

            // Note: There is no reason to construct and destruct the timer more than once.
            _applyPendingSetInServerArgsTimer = new System.Threading.Timer(ApplyPendingSetInServerArgsTimerCallback);
        }

        #endregion


        #region Unadorned Static Methods

        /// <summary>
        /// Actually send the NetworkTypes.
        /// </summary>
        /// <param name="queueItem"></param>
        private static void ApplySetInServerArgs(SetInServerArgs queueItem)
        {
            // The control is captured when the item is enqueued. Items without one are skipped.
            if (queueItem.Ctrl != null) queueItem.Ctrl.Send(queueItem.Args);
        }

        #endregion

        #region Protected static methods

        /// <summary>
        /// Takes the data in <paramref name="realPrep" /> and applies it to <paramref name="value" />.
        /// </summary>
        /// <param name="value">View model to adjust based on <paramref name="realPrep"/>.</param>
        /// <param name="realPrep">The prepare data sent from the control for the specified value.</param>
        /// <param name="preferredLaw"></param>
        protected static void ApplyRealPrepareData(RealValueViewModel value, RealPrepareEventArgs realPrep, ILaw preferredLaw)
        {
            // The law is rebuilt before the range and the other travel settings are applied.
            RefreshValueLaw(value, realPrep, preferredLaw);
            value.SetMinimumAndMaximum(realPrep.TravelMin, realPrep.TravelMax);
            value.TravelMultiplier = realPrep.TravelMultiplier;
            value.DisplayUnits = ((PrepareEventArgs)realPrep).DisplayAs.GetDefaultUnits(((PrepareEventArgs)realPrep).DisplayUnits);
            value.InfiniteRotationMode = realPrep.InfiniteRotation;
            value.TopDownVerticalTravel = realPrep.TopDownVerticalTravel;
        }

        #endregion

        #region Protected members and properties

        protected override void HandleAssignerControlBuilt()
        {
            // Subscribed before the base handling runs.
            EventAssignerControl.ProcessDisconnectChanged += OnProcessDisconnectChanged;
            base.HandleAssignerControlBuilt();
        }

        private void OnProcessDisconnectChanged(object sender, System.EventArgs e)
        {
            lock (_syncObject)
            {
                // After a disconnect, any throttled value is discarded and the timestamp is
                // cleared, so the next request is sent immediately.
                _pendingArgs = null;
                _lastMessageSentTimestamp = null;
            }
        }

        /// <summary>
        /// The <see cref="RealValueViewModel" /> of this ViewModel.
        /// </summary>
        public RealValueViewModel Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets the last RealPrepareArgs.
        /// </summary>
        public RealPrepareEventArgs LastRealPrepareArgs
        {
            get
            {
                return _lastRealPrepareArgs;
            }
            private set
            {
                // Compared by reference, so an equal but separate args object still raises the
                // event and the notification.
                if (ReferenceEquals(_lastRealPrepareArgs, value)) return;
                _lastRealPrepareArgs = value;
                OnLastRealPrepareArgsChanged();
                OnPropertyChanged("LastRealPrepareArgs");
            }
        }

        /// <summary>
        /// Gets or sets the last DeltaPrepareArgs.
        /// </summary>
        public DeltaPrepareEventArgs LastDeltaPrepareArgs { get; set; }

        public event System.EventHandler LastRealPrepareArgsChanged;

        protected virtual void OnLastRealPrepareArgsChanged()
        {
            var handler = LastRealPrepareArgsChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Takes the preferred display units, and optionally whether or not the server values should
        /// remain unclamped according the travel of the control, and assembles a new view model for
        /// a real value. Hooks to and applies the <see cref="RealPrepareEventArgs" /> to the new
        /// view model if they have been already received.
        /// </summary>
        /// <param name="serverValueUnclamped">Whether the server value should remain unclamped outside the control's travel.</param>
        /// <returns></returns>
        protected RealValueViewModel BuildRealValueViewModel(bool serverValueUnclamped = false)
        {
            var value = new RealValueViewModel(serverValueUnclamped);
            // The value model sends its requests through the throttled path and forwards touch
            // changes from here.
            value.RequestSetValue = RequestSetInServer;
            value.SendTouchSense = SendTouchSense;
            return value;
        }

        #endregion


        #region Public properties and methods

        /// <summary>
        /// Is the base class viewmodel in Delta Mode?
        /// </summary>
        public bool InDeltaMode
        {
            get { return _isInDeltaMode; }

            set { _isInDeltaMode = value; OnPropertyChanged("InDeltaMode"); }
        }

        /// <summary>
        /// Gets the type of the law this instance is using.
        /// </summary>
        /// <value>
        /// The type of the law.
        /// </value>
        protected ILaw PreferredLaw { get; private set; }

        public void SetPreferredLaw(ILaw law)
        {
            PreferredLaw = law;
            RefreshLaws();
        }

        /// <summary>
        /// Handle the prepare args from the control. If <paramref name="e"/> contains prepare data
        /// for this view model's value, the base class's internal prepare event args are set to this data.
        /// </summary>
        /// <param name="e">The arguments sent from the control to convey prepare data.</param>
        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Clear the encoder of changes
            // This is particularly useful for inputs which change states a lot.
            Value.Reset();

            var deltaPrep = e as DeltaPrepareEventArgs;
            if (deltaPrep != null)
            {
                LastDeltaPrepareArgs = deltaPrep;
                // If the args are both delta and real prepare data, the real branch below runs
                // last and leaves delta mode off.
                InDeltaMode = Value.InDeltaMode = true;
            }
            
            var realPrep = e as RealPrepareEventArgs;
            if (realPrep != null)
            {
                LastRealPrepareArgs = realPrep;
                ApplyRealPrepareData(Value, realPrep, PreferredLaw);

                InDeltaMode = Value.InDeltaMode = false;
            }

            // Input validity is applied for every prepare, whatever its type.
            Value.LocalInputValidity = e.InputValid;
        }

        /// <summary>
        /// Handle messages from the control by setting <see cref="RealValueViewModel.ValueFromServer" /> to the
        /// RealValue provided by <paramref name="e"/>. <paramref name="e"/> must be a <see cref="RealValueEventArgs" />.
        /// </summary>
        /// <param name="e">The arguments sent from the control to convey value data.</param>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Values from the server are ignored while output is invalid.
            if (OutputValid != OutputValidity.OutputValid) return;
            var realValueArgs = e as RealValueEventArgs;
            if (realValueArgs != null) Value.StoreLatestValueFromServer(realValueArgs.RealValue);
        }

        /// <summary>
        /// Attaches a RealValueEventArgs, containing the value described by the arguments, to the
        /// AssignerControl, which represents the backend model of the view model that is communicating with the box.
        /// </summary>
        /// <param name="functionValue">The real value to send to the box.</param>
        /// <param name="linkingMode">Either <see cref="RealValueLinkingMode.Increasing"/> or
        /// <see cref="RealValueLinkingMode.Decreasing"/>. It directly influences <paramref name="functionValue"/> at the
        /// box. This parameter only has meaning with monotone nonlinear linkable functions (e.g. certain gain controls).</param>
        /// <remarks>
        /// Messages are queued to accomplish resolution regulation.
        /// The logic herein serializes set in server requests so that no more than one message
        /// is sent per minimum interval; the latest request within an interval is sent when it expires.
        /// </remarks>
        public void RequestSetInServer(double functionValue, RealValueLinkingMode? linkingMode = null)
        {
            lock (_syncObject)
            {
                ValueEventArgs args;
                if (InDeltaMode)
                {
                  // Deltas accumulate onto any pending delta, scaled by 100 and truncated toward
                  // zero. For example, a pending 50 plus 0.3 gives 80, while 0.009 adds 0.
                  args = new DeltaValueEventArgs(
                    ((_pendingArgs as DeltaValueEventArgs)?.DeltaValue ?? 0) + (int)(functionValue * 100), 300, 1);   
                }
                else if (linkingMode.HasValue)
                {
                    args = new InputRealValueEventArgs(functionValue, linkingMode.Value);
                }
                else
                {
                    args = new RealValueEventArgs(functionValue);
                }


                long currentTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                // Lifted arithmetic: with no previous send the elapsed time is null, and the
                // message goes out at once.
                long? elapsedSinceLastMessage = currentTimestamp - _lastMessageSentTimestamp;

                if (elapsedSinceLastMessage == null ||
                    elapsedSinceLastMessage >= MinimumIntervalBetweenOutgoingMessages)
                {
                    // We can send the message right away! We haven't sent one in a while!
                    _lastMessageSentTimestamp = currentTimestamp;
                    SetInServerQueue.Enqueue(new SetInServerArgs { Ctrl = EventAssignerControl, Args = args});

                    // Clear pending message
                    _pendingArgs = null;
                }
                else
                {
                    // Only the first throttled request starts the timer. Later ones replace the
                    // pending args but keep the same deadline.
                    bool nothingWasPendingBeforeWeSetIt = (_pendingArgs == null);

                    // We want to send a message too quickly after sending the last one. Store it for later.
                    _pendingArgs = args;

                    if (nothingWasPendingBeforeWeSetIt)
                    {
                        // Start the timer to send the pending message
                        // Don't wait any longer than necessary
                        float msecRemaining = StopwatchHelperFunctions.TimestampTicksToMilliseconds(
                            MinimumIntervalBetweenOutgoingMessages - (long)elapsedSinceLastMessage);
                        // One-shot timer. For example, a send at 0 ms followed by a request at 5
                        // ms fires after 7 ms.
                        _applyPendingSetInServerArgsTimer.Change((int)Math.Ceiling(msecRemaining), Timeout.Infinite);
                    }
                }
            }
        }

        #endregion

        #region Timer member functions

        private void ApplyPendingSetInServerArgsTimerCallback(object arg)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RealAssignerControlVM.ApplyPendingSetInServerArgsTimerCallback");
                // Uses the same lock as the request path, so a pending value is sent exactly once.
                lock (_syncObject)
                {
                    // Don't pass go
                    if (_pendingArgs != null)
                    {
                        // The timestamp is restarted, so a request within the next interval is
                        // throttled again.
                        _lastMessageSentTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                        SetInServerQueue.Enqueue(new SetInServerArgs { Ctrl = EventAssignerControl, Args = _pendingArgs });

                        // Clear pending message
                        _pendingArgs = null;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("{0}", ex));
                // An exception rethrown here escapes a timer thread, which ends the process.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        #endregion

        #region SendTouch commands
        private void SendTouchSense(bool press)
        {
            if (press) SendTouchOn();
            else SendTouchOff();
        }

        protected override void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            lock (_syncObject)
            {
                // Any pending value is flushed first, so the server gets the latest value before
                // the touch change.
                if (_pendingArgs != null)
                {
                    // Don't let the message stale!
                    _lastMessageSentTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    SetInServerQueue.Enqueue(new SetInServerArgs { Ctrl = EventAssignerControl, Args = _pendingArgs });

                    // Clear pending message
                    _pendingArgs = null;
                }

                // Then send the touch command
                SetInServerQueue.Enqueue(new SetInServerArgs { Ctrl = EventAssignerControl, Args = touchArgs});
            }
        }

        #endregion

        #region Laws helpers

        /// <summary>
        /// Takes <see cref="LastRealPrepareArgs" /> and the preferred type of law to use and builds a new law.
        /// </summary>
        /// <remarks>
        /// This member is significant because it enables a derived class to recalculate the law when relevant
        /// changes have occurred.
        /// </remarks>
        protected virtual void RefreshLaws()
        {
            RefreshValueLaw(Value, LastRealPrepareArgs, PreferredLaw);
        }

        /// <summary>
        /// Builds a new law from <paramref name="realPrepareArgs" />, using the
        /// <paramref name="preferredLaw" /> as the law to use if possible.
        /// </summary>
        /// <param name="value">The value view model in need of a law.</param>
        /// <param name="realPrepareArgs"> The <see cref="RealPrepareEventArgs"/> are used along with the preferred law to derive a new law.</param>
        /// <param name="preferredLaw"> The <see cref="ILaw"/> to use as the Preferred law for the value view model. </param>
        protected static void RefreshValueLaw(RealValueViewModel value, RealPrepareEventArgs realPrepareArgs, ILaw preferredLaw)
        {
            // With no prepare data yet, the value has no law.
            value.Law = realPrepareArgs != null ? 
                LawBuilder.MakeMeALaw(realPrepareArgs, 10, 0, 0.25, false, preferredLaw) : null;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Matches the single-argument delegate the value model calls, with no linking mode.
        /// </summary>
        private void RequestSetInServer(double newDoubleValue)
        {
            RequestSetInServer(newDoubleValue, null);
        }

        #endregion

        #region Private members

        private struct SetInServerArgs
        {
            public AssignerControl Ctrl;
            public ValueEventArgs Args;
        }

        private readonly object _syncObject = new object();
        private bool _isInDeltaMode;
        private RealValueViewModel _value;
        private RealPrepareEventArgs _lastRealPrepareArgs;
        /// <summary>
        /// Holds at most one message, the latest one held back by the interval.
        /// </summary>
        private ValueEventArgs _pendingArgs; // guarded by _syncObject
        private readonly Timer _applyPendingSetInServerArgsTimer;
        private long? _lastMessageSentTimestamp; // guarded by _syncObject

        #endregion
    }
}
