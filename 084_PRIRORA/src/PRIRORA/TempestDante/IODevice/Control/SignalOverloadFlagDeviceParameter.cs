/*
 * Base for a latched overload flag tied to a meter slot. Setting MeterSlotParameter moves the
 * ValueUpdated subscription to the new slot parameter and caches its slot number, with -1 meaning
 * no slot. Subclasses hear through OnSlotNumberInvalidated when a valid cached number is dropped,
 * and through OnSlotNumberValidated when a new valid number is cached. Clients may only clear the
 * flag: SetValueInHost then calls ResetLatchedOverload.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.SolraLor;

namespace PRIRORA.TempestDante.IODevice.Control
{
    public abstract class SignalOverloadFlagDeviceParameter : BoolDeviceParameter
    {
        private const int InvalidMeterSlotNumber = -1;
        private MeterSlotDeviceParameter _meterSlotParameter;

        private int _meterSlotNumber;

        protected SignalOverloadFlagDeviceParameter(ParameterContext context) : base(context)
        {
            // Starting at -1 means invalidation before any slot is known fires no callback, and
            // the first valid slot fires OnSlotNumberValidated.
            CachedMeterSlotNumber = -1;
        }


        public MeterSlotDeviceParameter MeterSlotParameter
        {
            get { return _meterSlotParameter; }
            set
            {
                // Setting the same instance again causes no resubscription or callbacks.
                if (ReferenceEquals(_meterSlotParameter, value))
                {
                    return;
                }
                if (_meterSlotParameter != null)
                {
                    _meterSlotParameter.ValueUpdated -= HandleMeterSlotChanged;
                    // The old slot is invalidated before the swap, so subclasses see it dropped
                    // before any new slot is validated.
                    InvalidateCachedMeterSlotNumber();
                }
                _meterSlotParameter = value;
                if (_meterSlotParameter != null)
                {
                    _meterSlotParameter.ValueUpdated += HandleMeterSlotChanged;
                }
                CacheMeterSlotNumber();
            }
        }

        protected int CachedMeterSlotNumber
        {
            get { return _meterSlotNumber; }
            private set { _meterSlotNumber = value; }
        }

        private void InvalidateCachedMeterSlotNumber()
        {
            if (CachedMeterSlotNumber == InvalidMeterSlotNumber)
            {
                return;
            }
            OnSlotNumberInvalidated();
            CachedMeterSlotNumber = InvalidMeterSlotNumber;
        }

        private void CacheMeterSlotNumber()
        {
            if (_meterSlotParameter != null)
            {
                var msn = MeterSlotParameter.FormattedValue;
                // Example: cached 3 and slot 3 returns with no callback, while cached 3 and slot 5
                // caches 5 and validates.
                if (CachedMeterSlotNumber == msn)
                {
                    return;
                }
                CachedMeterSlotNumber = msn;
                // A slot parameter reporting -1 leaves the flag slotless with no callback.
                if (CachedMeterSlotNumber != InvalidMeterSlotNumber)
                {
                    OnSlotNumberValidated();
                }
            }
            else
            {
                // With no slot parameter, the cache resets to -1 without a callback, because a
                // non-null predecessor was already invalidated by the setter.
                CachedMeterSlotNumber = InvalidMeterSlotNumber;
            }
        }

        /// <summary>
        /// Invalidating first resets the cache to -1, so every slot update runs both callbacks,
        /// even when the number is unchanged. Example: cached 3 and update 3 gives Invalidated,
        /// then Validated.
        /// </summary>
        private void HandleMeterSlotChanged(object sender, ParameterValueEventArgs<int> e)
        {
            InvalidateCachedMeterSlotNumber();
            CacheMeterSlotNumber();
        }

        protected abstract void OnSlotNumberInvalidated();

        protected abstract void OnSlotNumberValidated();

        public override bool RequestSet(bool value)
        {
            // Only a false value, which clears the flag, is accepted.
            return !value && base.RequestSet(false);
        }

        public override bool GetCurrentNativeValue(out bool nativeValue)
        {
            // The flag is held locally, so the native value mirrors the formatted one.
            nativeValue = FormattedValue;
            return true;
        }

        /// <summary>
        ///     Resets the latched overload. 
        /// </summary>
        protected override bool SetValueInHost(bool formattedValue)
        {
            if (formattedValue)
            {
                // A true value cannot be pushed to the host, because the flag is only set by
                // overloads.
                return false;
            }
            ResetLatchedOverload();
            // Reports success even if ResetLatchedOverload returns false.
            return true;
        }
        
        protected abstract bool ResetLatchedOverload();
        
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Going through the setter unsubscribes from the slot parameter and
                    // invalidates the cached slot.
                    MeterSlotParameter = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
