/*
 * Holds one parameter's requested and received state and sends requests out through the device it
 * is attached to. LastRequestedState and LastReceivedData record a tick count and managed thread
 * id whenever their value changes, and most updates run under a private lock. RequestSetState
 * either stores a request for later, when the component is offline or its contract is undecided,
 * or sends it through PushOutLastRequestedState to the device's SetState. ReceiveData records what
 * the device reports and either clears, pushes out or reports a pending offline request before
 * calling the subclass's HandleLastReceivedStateChanged. SetDevice must attach a device before
 * anything can be sent; Dispose detaches it and clears both states.
 */
namespace PRIRORA.WelveZo.Device
{
    using global::WelveZo.Device;
    using PRIRORA.WelveZo.Implementation;
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// Subclasses supply HandleLastReceivedStateChanged and may override the hooks for integration,
    /// contract, online and result-code changes.
    /// </summary>
    public abstract class IxsaRioComponent : IDisposable
    {
        public readonly ComponentId Id;

        protected IxsaRioComponent(ComponentId id, VersionedActionHistory versionedActionHistory)
        {
            PriroraAssert.Assert(id != null);
            PriroraAssert.Assert(versionedActionHistory != null);

            this.Id = id;
            this.versionedActionHistory = versionedActionHistory;
            // The flag is the negation of UsesStatelessStream and is what IsValidatedByBulkStatus
            // reports; both flags are fixed by the parameter id for the component's lifetime.
            this.usesStream = !this.Id.ParameterId.UsesStatelessStream();
            this.shouldBypassBuffering = this.Id.ParameterId.ShouldBypassBuffering();
        }

        private static readonly TraceSource traceSource = new SeverityTraceSource("PRIRORA.WelveZo.Device.IxsaRioComponent", SourceLevels.Warning);

        /// <summary>
        /// Exposes the attached device as a plain object; it is null before SetDevice and after
        /// Dispose.
        /// </summary>
        public object CompositionContext
        {
            get { return this.device; }
        }

        private OutlineOptions device;

        protected virtual void HandleIntegrated()
        {
        }

        public virtual VersionedActionHistory VersionedActionHistory
        {
            get
            {
                PriroraAssert.Assert(this.versionedActionHistory != null);
                return this.versionedActionHistory;
            }
        }

        private readonly VersionedActionHistory versionedActionHistory;

        /// <summary>
        /// Backed by a three-state flag that stays null until first set, so a fresh component is
        /// neither contractually valid nor invalid. The setter ignores a repeat of the current
        /// value but fires HandleIsContractuallyValidChanged on the first assignment, even when
        /// that value is false.
        /// </summary>
        public bool IsContractuallyValid {
            get { return this.IsContractuallyValidFlag.HasValue && this.IsContractuallyValidFlag.Value; }

            internal set
            {
                if (this.IsContractuallyValidFlag.HasValue && this.IsContractuallyValidFlag.Value == value)
                {
                    return;
                }

                this.IsContractuallyValidFlag = value;
                this.HandleIsContractuallyValidChanged();
            }
        }

        public bool IsContractuallyInvalid {
            get { return this.IsContractuallyValidFlag.HasValue && !this.IsContractuallyValidFlag.Value; }
        }

        public bool IsValidatedByBulkStatus {
            get { return this.usesStream; }
        }

        public bool ShouldBypassBuffering {
            get { return this.shouldBypassBuffering; }
        }

        /// <summary>
        /// Only stored and traced here.
        /// </summary>
        public int? ReceivedStateDependencyThreadId { get; private set; }

        public virtual void SetReceivedStateDependencyThread(int? receivedStateDependencyThreadId)
        {
            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "SetReceivedStateDependencyThread: Dependency ThreadId = {0}", receivedStateDependencyThreadId);
            this.ReceivedStateDependencyThreadId = receivedStateDependencyThreadId;
        }

        public object LastRequestedState
        {
            get { return this.lastRequestedStateField; }

            set
            {
                // Change detection uses Equals in both directions so a null on either side is
                // handled, and an equal value keeps the earlier time and thread. For example, a
                // request of 5 at tick 100 followed by another 5 at tick 200 still reports tick
                // 100. Setting null clears both time and thread id.
                if (this.lastRequestedStateField != null && !this.lastRequestedStateField.Equals(value)
                    || value != null && !value.Equals(this.lastRequestedStateField))
                {
                    this.lastRequestedStateField = value;
                    if (value == null)
                    {
                        this.lastRequestTimeField = null;
                        this.lastRequestThreadIdField = null;
                    }
                    else
                    {
                        this.lastRequestTimeField = EnvironmentEx.TickCount64;
                        this.lastRequestThreadIdField = Thread.CurrentThread.ManagedThreadId;
                    }
                }
            }
        }

        public ulong? LastRequestTime { get { return this.lastRequestTimeField; } }

        public int? LastRequestThreadId { get { return this.lastRequestThreadIdField; } }

        public ParameterData LastReceivedData
        {
            get { return this.lastReceivedDataField; }

            set
            {
                // Same change rule as LastRequestedState, comparing the ParameterData objects with
                // Equals.
                if (this.lastReceivedDataField != null && !this.lastReceivedDataField.Equals(value)
                    || value != null && !value.Equals(this.lastReceivedDataField))
                {
                    this.lastReceivedDataField = value;
                    if (value == null)
                    {
                        this.lastReceiveTimeField = null;
                        this.lastReceiveThreadIdField = null;
                    }
                    else
                    {
                        this.lastReceiveTimeField = EnvironmentEx.TickCount64;
                        this.lastReceiveThreadIdField = Thread.CurrentThread.ManagedThreadId;
                    }
                }
            }
        }

        public ulong? LastReceiveTime { get { return this.lastReceiveTimeField; } }

        public int? LastReceiveThreadId { get { return this.lastReceiveThreadIdField; } }

        public bool StateIsSynchronised
        {
            get
            {
                lock (this.lockingObject)
                {
                    return this.StateIsSynchronisedCore;
                }
            }
        }

        private bool StateIsSynchronisedCore
        {
            get
            {
                // Callers must hold the lock. True when data has been received and either nothing
                // is requested or the request equals the received state; with no received data it
                // is false even when nothing is requested.
                return this.lastReceivedDataField != null
                    && (this.lastRequestedStateField == null || this.lastRequestedStateField.Equals(this.lastReceivedDataField.State));
            }
        }

        private bool MayPushOutState
        {
            get
            {
                // Pushing needs a valid contract; components validated by bulk status also need to
                // be online and to hold received data.
                return this.IsContractuallyValid
                    && (!this.IsValidatedByBulkStatus
                        || this.IsOnline && this.lastReceivedDataField != null);
            }
        }

        public bool IsOnline
        {
            // Online only when a device is attached, reports online, and its status is not
            // ambiguous.
            get { return this.Device != null && this.Device.IsOnline && !this.Device.IsOnlineAmbiguous; }
        }

        public bool AllowsOfflineChanges
        {
            get { return this.Device != null && this.Device.AllowsOfflineChanges; }
        }

        public bool HasOfflineRequestedState { get { return this.hasOfflineRequestedStateField; } private set { this.hasOfflineRequestedStateField = value; } }

        /// <summary>
        /// Clearing the request through the property also clears its time and thread id; the method
        /// returns true in every case.
        /// </summary>
        protected bool DropRequestedState()
        {
            lock (this.lockingObject)
            {
                this.LastRequestedState = null;
                this.HasOfflineRequestedState = false;
                return true;
            }
        }

        private bool StoreOfflineRequestedState(object state)
        {
            PriroraAssert.Assert(state != null);

            // Fails when the device forbids offline changes or no device is attached, and then
            // leaves the previous request untouched.
            if (!this.AllowsOfflineChanges)
            {
                return false;
            }

            lock (this.lockingObject)
            {
                this.LastRequestedState = state;
                this.HasOfflineRequestedState = true;
                return true;
            }
        }

        /// <summary>
        /// Returns false when nothing is pending or the component is the BulkStatus parameter.
        /// Otherwise it returns true whether or not the push succeeded, and it does not clear the
        /// pending flag.
        /// </summary>
        internal bool PushOutOfflineRequestedState()
        {
            if (!this.HasOfflineRequestedState)
            {
                return false;
            }

            if (this.Id.ParameterId == ParameterId.BulkStatus)
            {
                return false;
            }

            // The lock is re-entrant, so this also works when ReceiveData calls it while already
            // holding the lock.
            lock (this.lockingObject)
            {
                this.PushOutLastRequestedState();
            }

            return true;
        }

        protected virtual Owner LocalHostAsOwner
        {
            get { return null; }
        }

        private bool IsOwnedByOther(Owner newOwner)
        {
            PriroraAssert.Assert(newOwner != null);
            // True for any owner other than None and LocalHostAsOwner.
            return !newOwner.Equals(Owner.None) && !newOwner.Equals(this.LocalHostAsOwner);
        }

        protected virtual void HandleIsContractuallyValidChanged()
        {
        }

        public bool GetLastReceivedState<T>(out T result)
        {
            object v;
            // The state is read under the lock and type-tested outside it; no data, a null state
            // or a state of another type all give false and default(T).
            lock (this.lockingObject)
            {
                v = this.lastReceivedDataField?.State;
            }

            if (v is T)
            {
                result = (T)v;
                return true;
            }

            result = default(T);
            return false;
        }

        internal void SetDevice(OutlineOptions newConMonDevice)
        {
            // The old device is unsubscribed before replacement, so re-attaching leaves a single
            // subscription; HandleIntegrated runs even when the new device is null.
            if (this.Device != null)
            {
                this.Device.IsOnlineChanged -= this.HandleIsOnlineChanged;
            }

            this.Device = newConMonDevice;
            if (this.Device != null)
            {
                this.Device.IsOnlineChanged += this.HandleIsOnlineChanged;
            }

            this.HandleIntegrated();
        }

        private void HandleIsOnlineChanged(object obj, EventArgs e)
        {
            this.HandleIsOnlineChanged();
        }

        protected virtual void HandleIsOnlineChanged()
        {
        }

        internal void ReceiveData(ParameterData parameterState, bool isStateFromBulkStatus)
        {
            PriroraAssert.Assert(parameterState != null);

            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: {0} ({1})", this.Id, parameterState);
            lock (this.lockingObject)
            {
                // Stored even for error results, so LastReceivedData and its time follow every
                // report.
                this.LastReceivedData = parameterState;
                // A non-Ok code goes to HandleReceivedResultCode and skips both the
                // pending-request handling and HandleLastReceivedStateChanged.
                if (this.LastReceivedData.ResultCode != ResultCode.Ok)
                {
                    IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: ResultCode = {0}", this.LastReceivedData.ResultCode);
                    this.HandleReceivedResultCode(this.LastReceivedData.ResultCode, this.LastReceivedData.State);
                    return;
                }

                // A pending offline request is either cleared, because the device already holds
                // it, or pushed out. If it is pushed, this received state is not reported, since a
                // newer request is in flight. If PushOutOfflineRequestedState returns false, the flag stays set and
                // the state is reported.
                if (this.HasOfflineRequestedState)
                {
                    IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: HasOfflineRequestedState - {0}", this.LastRequestedState);
                    if (this.StateIsSynchronisedCore)
                    {
                        IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: StateIsSynchronisedCore");
                        this.HasOfflineRequestedState = false;
                    }
                    else if (this.PushOutOfflineRequestedState())
                    {
                        IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: Pushed out OfflineRequestedState");
                        return;
                    }
                }
            }

            // Called outside the lock, with the state just received.
            this.HandleLastReceivedStateChanged(parameterState.State, isStateFromBulkStatus);
        }

        protected abstract bool HandleLastReceivedStateChanged(object lastReceivedState, bool isStateFromBulkStatus);

        protected virtual void HandleReceivedResultCode(ResultCode receivedResultCode, object receivedState)
        {
        }

        public bool RequestSetState(object state, bool checkLastStateTime = false, bool pushOutState = true)
        {
            PriroraAssert.Assert(state != null);

            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: {0} ({1})", this.Id, state);
            // Offline requests are stored for later and return false when offline changes are not
            // allowed.
            if (!this.IsOnline)
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: !Online");
                return this.StoreOfflineRequestedState(state);
            }

            // With the contract still undecided the request is stored as well, but a contract
            // known to be invalid rejects it without storing anything.
            if (!this.IsContractuallyValid)
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: !ContractuallyValid");
                return !this.IsContractuallyInvalid && this.StoreOfflineRequestedState(state);
            }

            lock (this.lockingObject)
            {
                // A repeat of the last request is answered true without sending. With
                // checkLastStateTime the repeat is skipped only when the request is newer than the
                // last receive: requested at tick 500 and received at 600 fails 500 > 600, so the
                // same state is sent again. A missing time also means it is sent.
                if (this.LastRequestedState != null)
                {
                    if (!checkLastStateTime || (this.LastRequestTime.HasValue && this.LastReceiveTime.HasValue && this.LastRequestTime.Value > this.LastReceiveTime.Value))
                    {
                        if (this.LastRequestedState.Equals(state))
                        {
                            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState !Different");
                            return true;
                        }
                    }
                }

                // With pushOutState false the request is only recorded and true is returned;
                // unlike offline storage, no pending flag is set.
                this.LastRequestedState = state;
                if (pushOutState)
                {
                    var result = this.PushOutLastRequestedState();
                    IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: Pushed ({0})", result);
                    return result;
                }
            }

            return true;
        }

        // Return true if the requested state is different to the received state.
        protected bool SynchroniseRequestedStateToReceivedState()
        {
            lock (this.lockingObject)
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "SynchroniseRequestedStateToReceivedState");
                if (this.StateIsSynchronisedCore)
                {
                    IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "SynchroniseRequestedStateToReceivedState: Nothing to synchronise.");
                    return false;
                }

                ParameterData v = this.LastReceivedData;
                PriroraAssert.Assert(v != null);
                this.LastRequestedState = v.State;
                return true;
            }
        }

        // Return true if the requested state is different to the received state.
        public bool SynchroniseState()
        {
            if (this.StateIsSynchronised)
            {
                return false;
            }

            return this.PushOutLastRequestedState();
        }

        /// <summary>
        /// Returns false without contacting the device when no request is held, pushing is not
        /// allowed or no device is attached; otherwise it returns the device's SetState result.
        /// </summary>
        private bool PushOutLastRequestedState()
        {
            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: {0}", this.Id);
            if (!this.CanPushOutState(this.LastRequestedState))
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: !CanPushOutState");
                return false;
            }

            var result = this.Device?.SetState(this, this.LastRequestedState) ?? false;
            IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: SetState ({0})", result);
            return result;
        }

        /// <summary>
        /// Unlike the single-state path, no CanPushOutState check runs for the batch.
        /// </summary>
        public bool PushOutStates(IEnumerable<KeyValuePair<IxsaRioComponent, object>> statesByComponent)
        {
            return this.Device.SetStates(statesByComponent);
        }

        public bool CanPushOutState(object state)
        {
            if (state == null)
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "CanPushOutState: NullState");
                return false;
            }

            if (!this.MayPushOutState)
            {
                IxsaRioComponent.traceSource.TraceEvent(TraceEventType.Verbose, 0, "CanPushOutState: !MayPushOutState");
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Clearing through the properties also resets the stored times and thread ids; the event
        /// handler is removed before the device reference is dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this.lockingObject)
                {
                    this.LastReceivedData = null;
                    this.LastRequestedState = null;
                }

                if (this.Device != null)
                {
                    this.Device.IsOnlineChanged -= this.HandleIsOnlineChanged;
                }

                this.Device = null;
            }
        }

        /// <summary>
        /// Taken around updates to the requested and received states and the pending offline flag.
        /// </summary>
        private readonly object lockingObject = new object();

        private object lastRequestedStateField;

        private ulong? lastRequestTimeField;

        private int? lastRequestThreadIdField;

        private ParameterData lastReceivedDataField;

        private ulong? lastReceiveTimeField;

        private int? lastReceiveThreadIdField;

        /// <summary>
        /// Null means no contract decision has been made yet.
        /// </summary>
        private bool? IsContractuallyValidFlag;

        private readonly bool usesStream;

        private readonly bool shouldBypassBuffering;

        private bool hasOfflineRequestedStateField;

        #region IsOnline

        private OutlineOptions Device
        {
            get { return this.device; }

            set { this.device = value; }
        }

        #endregion
    }
}
