/*
 * Typed parameter that mirrors a value source (ISetsValue) and fans its changes out to attached
 * mapping objects. Setting ValueSetter subscribes to the source's events and copies its read-only,
 * enabled, active and colour state; later source events update that state and re-raise
 * ValueUpdated. Attach adds an object to m_mapped under m_lock, hooks monitors onto the
 * parameter's events and gives controllers a set-value delegate, all wrapped in the object's Begin
 * and End calls. Detach reverses this, and Dispose detaches every object and drops the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace PRIRORA.SolraLor.Parameters
{
    [DataContract]
    public abstract class Parameter<TValue> : Parameter
    {
        #region Constructor/destructor

        protected Parameter(string name, ISetsValue valueSetter)
            : base(name)
        {
            PriroraAssert.Assert(name != null);
            PriroraAssert.Assert(valueSetter != null);

            // Assigning through the property subscribes to the source and copies its current state
            // into this parameter.
            ValueSetter = valueSetter;
        }

        protected Parameter(Parameter<TValue> other)
            : base(other)
        {
            PriroraAssert.Assert(other != null);

            // The copy subscribes to the same source as the original, so both parameters follow
            // one value.
            ValueSetter = other.ValueSetter;
            // Cloning the handler carries the original's subscribers over, so they also receive
            // this copy's ValueUpdated events.
            var handler = other.m_valueUpdated;
            if (handler != null)
                m_valueUpdated = (EventHandler<ParameterValueEventArgs<TValue>>)handler.Clone();
        }

        #endregion

        //--------------------------------------------------------------------------------------------------------------

        #region Implementation

        public override object ValueAsObject
        {
            get
            {
                TValue value;
                // A disabled parameter, or one with no source, yields null, so null here cannot be
                // told apart from a value that is itself null.
                if (!GetValue(out value))
                    return null;
                return value;
            }
        }

        public sealed override bool Attach(IMapsToParameter mapped, ControlLevel controlLevel)
        {
            // The object decides whether it accepts this parameter; on refusal nothing is touched
            // and no End call follows.
            if (!mapped.BeginAttaching(this))
                return false;

            try
            {
                PriroraAssert.Assert(ReferenceEquals(mapped.Parameter, this),
                    "Object allowed this parameter to begin attaching, but has not stored this parameter");

                lock (m_lock)
                {
                    // An object already in the list is not attached twice; the finally block still
                    // calls EndAttaching, so Begin and End stay paired.
                    if (m_mapped.Contains(mapped))
                        return false;
                    m_mapped.Add(mapped);

                    // Monitors are hooked to the events before the controller delegate is handed
                    // out.
                    ImplAttachQuietly(mapped);
                    ImplAttachController(mapped, controlLevel);
                }
            }
            finally
            {
                if (!mapped.EndAttaching(this))
                    PriroraAssert.Assert(false, "Object began attaching this parameter, but would not allow it to end attaching");
            }

            return true;
        }

        public sealed override bool Detach(IMapsToParameter mapped)
        {
            // If the object refuses, the parameter's list and event subscriptions are left as they
            // are.
            if (!mapped.BeginDetaching(this))
                return false;

            try
            {
                PriroraAssert.Assert(this == mapped.Parameter,
                    "Object allowed this parameter to begin detaching it, but its parameter is already set to another");

                lock (m_lock)
                {
                    // An object that is not in the list returns false, though EndDetaching still
                    // runs in the finally block.
                    if (!m_mapped.Contains(mapped))
                        return false;

                    // The controller delegate is cleared to null, so the object can no longer
                    // request value changes through it.
                    ImplDetachQuietly(mapped);
                    ImplDetachController(mapped);
                    m_mapped.Remove(mapped);
                }
            }
            finally
            {
                if (!mapped.EndDetaching(this))
                    PriroraAssert.Assert(false, "Object began detaching this parameter, but would not allow it to end detaching");
            }

            return true;
        }

        internal sealed override bool RefreshAttachment(IMapsToParameter nameToken, ControlLevel reasonCount)
        {
            // Only the controller delegate is redone, so a change of control level takes effect
            // without re-hooking monitor events; membership in m_mapped is not checked here.
            if (!nameToken.BeginRefreshingAttachment(this))
                return false;

            try
            {
                lock (m_lock)
                {
                    ImplAttachController(nameToken, reasonCount);
                }
            }
            finally
            {
                if (!nameToken.EndRefreshingAttachment(this))
                    PriroraAssert.Assert(false,
                        "Object began refreshing attachment of this parameter, but would not allow it to end");
            }

            return true;
        }

        private void ImplAttachQuietly(IMapsToParameter nameToken)
        {
            // only for quiet parameter updates
            var quietToken = nameToken as IMonitorsParameter<TValue>;
            // Objects that only control, and do not monitor, get no event subscriptions.
            if (quietToken == null)
                return;

            // Each of these four subscriptions is undone one for one in ImplDetachQuietly; the two
            // methods must stay in step or handlers would stay attached.
            ValueUpdated += quietToken.ParameterValueUpdated;
            IsEnabledChanged += quietToken.ParameterIsEnabledChanged;
            IsActiveChanged += quietToken.ParameterIsActiveChanged;
            IsReadOnlyChanged += quietToken.ParameterIsReadOnlyChanged;
        }

        private void ImplDetachQuietly(IMapsToParameter nameToken)
        {
            // only for quiet parameter updates
            var quietToken = nameToken as IMonitorsParameter<TValue>;
            if (quietToken == null)
                return;

            ValueUpdated -= quietToken.ParameterValueUpdated;
            IsEnabledChanged -= quietToken.ParameterIsEnabledChanged;
            IsActiveChanged -= quietToken.ParameterIsActiveChanged;
            IsReadOnlyChanged -= quietToken.ParameterIsReadOnlyChanged;
        }

        private void ImplAttachController(IMapsToParameter nameToken, ControlLevel reasonCount)
        {
            var controlToken = nameToken as IControlsParameter<TValue>;
            if (controlToken == null)
                return;

            RequestSetValue requestSetValue = null;
            // Only Controller level with a live source receives a working delegate; any other
            // level passes null, which withdraws write access. For example, refreshing an attached
            // controller at a lower level replaces its delegate with null.
            if (reasonCount == ControlLevel.Controller &&
                ValueSetter != null)
            {
                requestSetValue = RequestSetValueImpl;
            }

            controlToken.SetRequestSetValueDelegate(requestSetValue);
        }

        private void ImplDetachController(IMapsToParameter nameToken)
        {
            var controlToken = nameToken as IControlsParameter<TValue>;
            if (controlToken != null)
                controlToken.SetRequestSetValueDelegate(null);
        }

        public bool GetValue(out TValue value)
        {
            // The out value is set to default first, so it is defined when false is returned for a
            // disabled parameter or a missing source.
            value = default;
            if (!IsEnabled)
                return false;

            var setter = ValueSetter;
            if (setter == null)
                return false;

            // The value is read from the source on each call; the parameter keeps no copy of its
            // own.
            value = setter.FormattedValue;
            return true;
        }

        public delegate bool RequestSetValue(TValue value);

        public interface ISetsValue : IHasActivityState, IHasEnabledState, INameable, IHasColour
        {
            TValue FormattedValue { get; }
            bool IsReadOnly { get; }

            PropagationPolicy PropagationPolicy { get; }

            bool RequestSet(TValue value);

            event EventHandler<ParameterValueUpdatedEventArgs<TValue>> ValueUpdated;
            event EventHandler IsReadOnlyChanged;
        }

        private ISetsValue ValueSetter
        {
            get
            {
                return m_valueSetter;
            }
            set
            {
                // Reassigning the same source does nothing, which avoids subscribing its handlers
                // twice.
                if (ReferenceEquals(m_valueSetter, value))
                    return;

                // The old source is unsubscribed first, so it can no longer push updates into this
                // parameter.
                if (m_valueSetter != null)
                {
                    m_valueSetter.ValueUpdated -= OnValueSetterUpdated;
                    m_valueSetter.IsActiveChanged -= OnValueSetterIsActiveChanged;
                    m_valueSetter.IsEnabledChanged -= OnValueSetterIsEnabledChanged;
                    m_valueSetter.IsReadOnlyChanged -= OnValueSetterIsReadOnlyChanged;
                    m_valueSetter = null;
                }

                if (value != null)
                {
                    value.ValueUpdated += OnValueSetterUpdated;
                    value.IsActiveChanged += OnValueSetterIsActiveChanged;
                    value.IsEnabledChanged += OnValueSetterIsEnabledChanged;
                    value.IsReadOnlyChanged += OnValueSetterIsReadOnlyChanged;

                    // State is copied only when a source is set; setting null leaves the last
                    // copied state in place.
                    IsReadOnly = value.IsReadOnly;
                    IsEnabled = value.IsEnabled;
                    IsActive = value.IsActive;
                    Colour = value.Colour;
                }

                m_valueSetter = value;
            }
        }

        public override PropagationPolicy PropagationPolicy
        {
            // Without a source the parameter reports OwnsState.
            get { return ValueSetter?.PropagationPolicy ?? PropagationPolicy.OwnsState; }
        }

        #region Mapping

        public sealed override IMapsToParameter[] MappedObjects
        {
            get
            {
                lock (m_lock)
                {
                    // Returns a snapshot array, so callers can iterate without holding the lock.
                    return m_mapped.ToArray();
                }
            }
        }

        public override int MonitorCount
        {
            get
            {
                lock (m_lock)
                {
                    // An object that implements both interfaces is counted in both MonitorCount
                    // and ControllerCount.
                    return m_mapped.OfType<IMonitorsParameter<TValue>>().Count();
                }
            }
        }

        public override int ControllerCount
        {
            get
            {
                lock (m_lock)
                {
                    return m_mapped.OfType<IControlsParameter<TValue>>().Count();
                }
            }
        }

        public bool ControllerIsPrimaryStateRecaller(IControlsParameter<TValue> parameterController)
        {
            PriroraAssert.Assert(parameterController != null);

            lock (m_lock)
            {
                // The earliest-attached controller whose Capabilities pass the Recalling flag
                // check is the primary one. List order is attach order, so detaching that
                // controller promotes the next one.
                var activeController = (from c in m_mapped.OfType<IControlsParameter<TValue>>()
                    where c.Capabilities.HasBitFlag(ControllerCapabilities.Recalling)
                    select c).FirstOrDefault();

                return ReferenceEquals(parameterController, activeController);
            }
        }

        #endregion

        //----------------------------------------------------------------------

        #region Value generation and listening

        private bool RequestSetValueImpl(TValue value)
        {
            // A request reaches the source only when the parameter is enabled, has a source and is
            // not read-only; the result is true once the request is passed on, whatever RequestSet
            // returns.
            if (!IsEnabled)
                return false;

            var valueGenerator = ValueSetter;
            if (valueGenerator == null)
                return false;

            if (valueGenerator.IsReadOnly)
                return false;

            valueGenerator.RequestSet(value);
            return true;
        }

        private void OnValueSetterIsActiveChanged(object sender, EventArgs eventArgs)
        {
            // The sender is the source whose event fired, and its current state replaces the
            // parameter's.
            var valueGenerator = sender as ISetsValue;
            PriroraAssert.Assert(valueGenerator != null);
            IsActive = valueGenerator.IsActive;
        }

        private void OnValueSetterIsEnabledChanged(object sender, EventArgs eventArgs)
        {
            var valueGenerator = sender as ISetsValue;
            PriroraAssert.Assert(valueGenerator != null);
            IsEnabled = valueGenerator.IsEnabled;
        }

        private void OnValueSetterIsReadOnlyChanged(object sender, EventArgs eventArgs)
        {
            IsReadOnly = ((ISetsValue)sender).IsReadOnly;
        }

        private void OnValueSetterUpdated(object sender, ParameterValueEventArgs<TValue> eventArgs)
        {
            // Source updates are re-raised with the same event args, with this parameter as the
            // sender.
            OnValueUpdated(eventArgs);
        }

        private ISetsValue m_valueSetter;

        #endregion

        //----------------------------------------------------------------------

        #region Value updating

        public sealed override bool BroadcastValue()
        {
            // Re-raises the source's current value to all ValueUpdated subscribers without
            // changing it; returns false when the parameter is disabled or has no source.
            if (!IsEnabled)
                return false;

            var valueGenerator = ValueSetter;
            if (valueGenerator == null)
                return false;

            OnValueUpdated(new ParameterValueEventArgs<TValue>(valueGenerator.FormattedValue));
            return true;
        }

        public event EventHandler<ParameterValueEventArgs<TValue>> ValueUpdated
        {
            add
            {
                EventHandler<ParameterValueEventArgs<TValue>> handler;
                EventHandler<ParameterValueEventArgs<TValue>> value2;
                // Lock-free add: retries Combine until no other thread has replaced the delegate
                // between the read and the compare-exchange; remove below works the same way.
                do
                {
                    handler = m_valueUpdated;
                    value2 = (EventHandler<ParameterValueEventArgs<TValue>>)Delegate.Combine(handler, value);
                } while (Interlocked.CompareExchange(ref m_valueUpdated, value2, handler) != handler);
            }

            remove
            {
                EventHandler<ParameterValueEventArgs<TValue>> handler;
                EventHandler<ParameterValueEventArgs<TValue>> value2;
                do
                {
                    handler = m_valueUpdated;
                    value2 = (EventHandler<ParameterValueEventArgs<TValue>>)Delegate.Remove(handler, value);
                } while (Interlocked.CompareExchange(ref m_valueUpdated, value2, handler) != handler);
            }
        }

        private void OnValueUpdated(ParameterValueEventArgs<TValue> nameToken)
        {
            // Copying the field to a local means a concurrent remove cannot null it between the
            // check and the call.
            EventHandler<ParameterValueEventArgs<TValue>> handler = m_valueUpdated;
            handler?.Invoke(this, nameToken);
        }

        #endregion

        //----------------------------------------------------------------------

        #region Dispose

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Managed cleanup runs only when canDisposeManagedResources is true, and the base
            // Dispose runs in the finally block even if a detach throws. Detach takes m_lock again
            // from inside this lock, which works because a C# lock is re-entrant on the same
            // thread.
            try
            {
                // if disposing of managed resources is allowed
                if (canDisposeManagedResources)
                    lock (m_lock)
                    {
                        // detach from all controllers and monitors
                        foreach (var mapped in m_mapped.ToArray())
                            Detach(mapped);

                        // Detach already removes each entry it accepts; Clear covers objects whose
                        // Detach returned false, such as those that refused to begin detaching.
                        m_mapped.Clear();
                        // Cleared through the property, so the source's event subscriptions are
                        // removed as well.
                        ValueSetter = null;
                        // Dropping the handler list releases any subscribers that were not removed
                        // by detaching.
                        m_valueUpdated = null;
                    }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }      
        }

        #endregion

        #endregion

        //--------------------------------------------------------------------------------------------------------------

        #region Fields

        // locks all fields
        private readonly object m_lock = new object();

        //--------------------------------------------------------------------------------------------------------------

        private readonly List<IMapsToParameter> m_mapped = new List<IMapsToParameter>();

        private EventHandler<ParameterValueEventArgs<TValue>> m_valueUpdated;

        #endregion
    }
}
