using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;



namespace PRIRORA.IODevice.Parameter
{
    using Parameter = PRIRORA.SolraLor.Parameters.Parameter;

    public abstract class DeviceParameter : HardwareObject, IHasActivityState, IHasEnabledState, INameable, IHasColour
    {
        private SeverityTraceSource trace;
        private bool stateOwnershipSuspended;
        private Parameter netParameter;
        private PropagationPolicy propagationPolicy;
        private IHostsDeviceParameters host;
        private string name;
        private bool isSnapshottable;
        private LedColourType colour;
        private EventHandler isActiveChanged;
        private EventHandler isEnabledChanged;
        private bool requestsBlocked;
        private EventHandler isReadOnlyChanged;
        private EventHandler confirmedValueUpdated;
        private EventHandler formattedValueUpdated;

        private bool isActive = true;

        private bool isEnabled = true;
        private readonly List<ReadOnlyToken> readOnlyTokens = new List<ReadOnlyToken>(2);

        /// <summary>
        /// Host must not be null; Trace is taken from it and must not be null either, since the
        /// Trace getter asserts on every read.
        /// </summary>
        protected DeviceParameter(IHostsDeviceParameters host)
        {
            PriroraAssert.Assert(null != host);
            Host = host;
            Trace = host.Trace;
        }

        public IHostsDeviceParameters Host
        {
            get { return host; }
            private set { host = value; }
        }

        public SeverityTraceSource Trace
        {
            get
            {
                PriroraAssert.Assert(null != trace);
                return trace;
            }
            private set
            {
                PriroraAssert.Assert(null != value);
                trace = value;
            }
        }

        public virtual string Name
        {
            get { return name; }

            set { name = value; }
        }

        /// <summary>
        /// Subscriptions are accepted and dropped, so NameChanged is never raised even when Name is
        /// set.
        /// </summary>
        event EventHandler<NameChangedEventArgs>
            INameable.NameChanged // Explicit because we don't want to broardcast them.
        {
            add
            {
                // Do NOTHING; implicit property...
            }
            remove
            {
                // DO NOTHING
            }
        }

        /// <summary>
        /// When true, SV or snapshot type operations are allowed by the system to load
        /// and save and reapply the values.  Top Level Parameters need not be.
        /// </summary>
        public bool IsSnapshottable
        {
            get { return isSnapshottable; }
            internal set { isSnapshottable = value; }
        }

        // ReSharper disable once IdentifierTypo
        public LedColourType Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        /// <summary>
        /// When false, it is temporarily not being used in this run-time
        /// context; do not dangle dead UI controls are should not try to
        /// apply SV files or subset copy operaions to this parameter.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Raises IsActiveChanged only on a real change; setting the same value is silent.
                if (isActive == value) return;
                isActive = value;
                OnIsActiveChanged();
            }
        }

        /// <summary>
        /// Adds with a compare-and-swap loop so concurrent subscribers are not lost: if another
        /// thread changed the delegate between the read and the swap, the combine is retried on the
        /// newer value.
        /// </summary>
        public event EventHandler IsActiveChanged
        {
            add
            {
                EventHandler handler = isActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler handlerValue = (EventHandler) Delegate.Combine(assumedValue, value);
                    handler = Interlocked.CompareExchange(ref isActiveChanged, handlerValue, assumedValue);
                } while (handler != assumedValue);
            }
            remove
            {
                EventHandler handler = isActiveChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler handlerValue = (EventHandler) Delegate.Remove(assumedValue, value);
                    handler = Interlocked.CompareExchange(ref isActiveChanged, handlerValue, assumedValue);
                } while (handler != assumedValue);
            }
        }

        private void OnIsActiveChanged()
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null invocation.
            EventHandler eventHandler = isActiveChanged;
            if (null != eventHandler) eventHandler(this, EventArgs.Empty);            
        }

        /// <summary>
        /// When false, it is not being controlled by application context.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Raises IsEnabledChanged only on a real change.
                if (isEnabled == value) return;
                isEnabled = value;
                OnIsEnabledChanged();
            }
        }

        public event EventHandler IsEnabledChanged
        {
            add
            {
                EventHandler handler = isEnabledChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler handlerValue = (EventHandler) Delegate.Combine(assumedValue, value);
                    handler = Interlocked.CompareExchange(ref isEnabledChanged, handlerValue, assumedValue);
                } while (handler != assumedValue);
            }
            remove
            {
                EventHandler handler = isEnabledChanged;
                EventHandler assumedValue;
                do
                {
                    assumedValue = handler;
                    EventHandler handlerValue = (EventHandler) Delegate.Remove(assumedValue, value);
                    handler = Interlocked.CompareExchange(ref isEnabledChanged, handlerValue, assumedValue);
                } while (handler != assumedValue);
            }
        }

        private void OnIsEnabledChanged()
        {
            EventHandler eventHandler = isEnabledChanged;
            if (null != eventHandler) eventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// If true, requests to the parameter are currently blocked.
        /// </summary>
        protected virtual bool RequestsBlocked
        {
            get { return requestsBlocked; }
            set { requestsBlocked = value; }
        }

        public PropagationPolicy PropagationPolicy
        {
            // While read-only this always reports InfluencesState whatever was set; the stored policy is
            // kept and comes back once the parameter is writable again.
            get { return IsReadOnly ? PropagationPolicy.InfluencesState : propagationPolicy; }
            set { propagationPolicy = value; }
        }

        /// <summary>
        /// Sets the parameter to get only the next inbound value and continue the refreshes.
        /// This is one time only...
        /// If the next device state verifies that value it is done.
        /// If a native set comes in after this, the value will be considered a direct
        /// owner value update again.
        /// 
        /// Note that this does NOT force the change calls at this time, merely sets them
        /// to release the value owner on the next device read.
        /// not normally affected by IsReadOnly status as that only affects
        /// externally applied changes.  
        /// </summary>
        public bool StateOwnershipIsSuspendedForOneUpdate
        {
            get { return stateOwnershipSuspended; }
            protected set { stateOwnershipSuspended = value; }
        }

        /// <summary>
        /// Only sets the flag; nothing is re-read here. Not affected by IsReadOnly.
        /// </summary>
        public void SuspendStateOwnershipForOneUpdate()
        {
            stateOwnershipSuspended = true;
        }

        /// <summary>
        /// False once Dispose has cleared Host, as well as when the host reports it cannot be
        /// written.
        /// </summary>
        public virtual bool CanSetValueInHost
        {
            get
            {
                IHostsDeviceParameters host = Host;
                return null != host && host.CanBeWrittenTo;
            }
        }

        /// <summary>
        /// when true, object should not accept process native as foreign requests
        /// to change it.  Host objects may not be writable at all...
        /// </summary>
        ///  This is not used in low layers; applications can optionally document and follow
        /// the rules; the device parameter itself will NOT implement these; they are purely
        /// informational at that level.
        public virtual bool IsReadOnly
        {
            // Read-only through either a local token, checked as if not resetting, or a host that
            // is missing or not writable. A read-only host cannot be undone by releasing tokens.
            get { return IsLocallyReadOnly(false) || !CanSetValueInHost; }
        }

        public event EventHandler IsReadOnlyChanged
        {
            add
            {
                EventHandler eventHandler = isReadOnlyChanged;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref isReadOnlyChanged, handler, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                EventHandler eventHandler = isReadOnlyChanged;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref isReadOnlyChanged, handler, comparand);
                } while (eventHandler != comparand);
            }
        }

        private void OnIsReadOnlyChanged()
        {
            EventHandler eventHandler = isReadOnlyChanged;
            if (null != eventHandler) eventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no tokens the answer is always false. Outside a reset any token makes it read-only;
        /// during a reset only tokens added with appliedDuringReset count. Example: one token added
        /// with appliedDuringReset false gives true for isResetting false and false for isResetting
        /// true.
        /// </summary>
        public bool IsLocallyReadOnly(bool isResetting = false)
        {
            lock (readOnlyTokens)
            {
                return
                    0 == readOnlyTokens.Count // shortest case; most common case...
                        ? false
                        : !isResetting
                            || readOnlyTokens.Any(r => r.AppliedDuringReset);
            }
        }

        /// <summary>
        /// Returns false when nothing changed: adding a token already held, or removing one not
        /// held. Returns true otherwise, even if IsReadOnly itself kept its value.
        /// IsReadOnlyChanged is raised only when the combined IsReadOnly flips.
        /// </summary>
        public bool UpdateReadOnly(object token, bool state, bool appliedDuringReset = true)
        {
            PriroraAssert.Assert(null != token);
            bool doUpdated;
            lock (readOnlyTokens)
            {
                // Read before the list changes so it can be compared with the value after; both
                // reads happen inside the same lock, which IsLocallyReadOnly takes again on this
                // thread.
                bool oldValue = IsReadOnly;
                if (state)
                {
                    // The same token object is held at most once, so each holder needs one
                    // matching release and a second add from it does nothing.
                    if (readOnlyTokens.Select(r => r.Token).Contains(token))
                        return false;
                    readOnlyTokens.Add(new ReadOnlyToken(token, appliedDuringReset));
                }
                else
                {
                    if (!readOnlyTokens.Select(r => r.Token).Contains(token))
                        return false;
                    // Contains and FirstOrDefault both compare with Equals, so the entry removed
                    // is the one matched by the check above.
                    readOnlyTokens.Remove(readOnlyTokens.FirstOrDefault(r => r.Token.Equals(token)));
                }

                doUpdated = oldValue != IsReadOnly;
            }

            // Raised after the lock is released, so handlers that call back into the token methods
            // run without the lock held.
            if (doUpdated)
                OnIsReadOnlyChanged();

            return true;
        }

        public string ReadOnlyTokensDebugString
        {
            get
            {
                ReadOnlyCollection<ReadOnlyToken> tokens;
                lock (readOnlyTokens)
                {
                    // Copied under the lock so the string is built without holding it while
                    // ToString runs on each token.
                    tokens = new List<ReadOnlyToken>(readOnlyTokens).AsReadOnly();
                }

                // Tokens are joined with ';'; an empty list gives "NONE".
                return 
                    tokens.Count == 0 
                        ? "NONE"
                        : tokens.Select(r => r.Token.ToString()).Aggregate((totalStr, localToken) => totalStr + ";" + localToken);
            }
        }

        public abstract object Value { get; }

        public abstract bool RefreshNativeValue();

        public abstract bool RequestSetValue(object value);

        public abstract bool RequestResetValue();

        /// <summary>
        /// if is ValueFromBulkStatus, the value will always be accepted and subsequent non
        /// value from bulk status settings will be ignored, when they happen to the same 
        /// value as the Source of update...
        /// </summary>
        /// <param name="nativeValue"></param>
        /// <param name="isValueFromBulkStatus"></param>
        public abstract bool ProcessNativeValue(object nativeValue, bool isValueFromBulkStatus);

        /// <summary>
        /// Treats the value as not coming from a bulk status.
        /// </summary>
        public virtual bool ProcessNativeValue(object nativeValue)
        {
            return ProcessNativeValue(nativeValue, false);
        }

        public abstract void BuildNetParameter();

        protected internal abstract bool SetValue(string paramValue);

        public abstract string AcceptedValues { get; }

        /// <summary>
        /// Determine if some data error() or PCL errors have been detected 
        /// on a parameter.
        /// </summary>
        public abstract bool CheckDataIntegrity();

        public Parameter NetParameter
        {
            get{ return netParameter; }
            // The net parameter takes its Family from the host when assigned, so Host must still
            // be set at that point; assigning null skips this.
            protected set
            {
                netParameter = value;
                if (null != netParameter)
                    netParameter.Family = Host.Family;
            }
        }

        /// <summary>
        /// Order matters: NetParameter is cleared before Host, since its setter reads Host when
        /// given a non-null value. Handlers are dropped so subscribers are no longer referenced,
        /// and base disposal runs even if clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (readOnlyTokens)
                    {
                        readOnlyTokens.Clear();
                    }

                    if (null != NetParameter)
                    {
                        NetParameter = null;
                    }

                    isEnabledChanged = null;
                    isActiveChanged = null;
                    isReadOnlyChanged = null;
                    confirmedValueUpdated = null;
                    formattedValueUpdated = null;
                    Host = null;
                    // Cleared directly because the Trace setter asserts the value is not null.
                    trace = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public event EventHandler ConfirmedValueUpdated
        {
            add
            {
                EventHandler eventHandler = confirmedValueUpdated;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref confirmedValueUpdated, handler, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                EventHandler eventHandler = confirmedValueUpdated;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref confirmedValueUpdated, handler, comparand);
                } while (eventHandler != comparand);
            }
        }

        protected void OnConfirmedValueUpdated()
        {
            EventHandler eventHandler = confirmedValueUpdated;
            if (null != eventHandler) eventHandler(this, EventArgs.Empty);
        }

        public event EventHandler FormattedValueUpdated
        {
            add
            {
                EventHandler eventHandler = formattedValueUpdated;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref formattedValueUpdated, handler, comparand);
                } while (eventHandler != comparand);
            }
            remove
            {
                EventHandler eventHandler = formattedValueUpdated;
                EventHandler comparand;
                do
                {
                    comparand = eventHandler;
                    EventHandler handler = (EventHandler) Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref formattedValueUpdated, handler, comparand);
                } while (eventHandler != comparand);
            }
        }

        protected virtual void OnFormattedValueUpdated()
        {
            EventHandler eventHandler = formattedValueUpdated;
            if (null != eventHandler) eventHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Falls back to the base text once Host is null, for example after Dispose. Otherwise it
        /// gives host.Name[value][policy] with flags for disabled, inactive and read-only.
        /// </summary>
        public override string ToString()
        {
            IHostsDeviceParameters parent = Host;
            if (null == parent)
                return base.ToString();

            StringBuilder result =
                new StringBuilder()
                    .Append(parent)
                    .Append(".")
                    .Append(Name)
                    .Append("[")
                    .Append(Value)
                    .Append("]")
                    .Append("[").Append(PropagationPolicy).Append("]");

            if (!IsEnabled)
                result.Append("[disabled]");

            if (!IsActive)
                result.Append("[inactive]");

            if (IsReadOnly)
                result.Append("[read-only]");

            return result.ToString();
        }

        /// <summary>
        /// Pairs a lock holder with whether that lock also counts during a reset.
        /// </summary>
        private class ReadOnlyToken
        {
            private readonly object token;
            private readonly bool appliedDuringReset;

            internal ReadOnlyToken(object token, bool appliedDuringReset)
            {
                this.token = token;
                this.appliedDuringReset = appliedDuringReset;
            }

            internal object Token
            {
                get { return token; }
            }

            internal bool AppliedDuringReset
            {
                get { return appliedDuringReset; }
            }
        }
    }
}
