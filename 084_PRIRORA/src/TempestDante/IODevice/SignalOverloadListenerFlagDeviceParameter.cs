/*
 * Overload flag that joins a SignalOverloadListenerRegistry once its meter slot is known. When the
 * base validates a slot, the flag registers with the registry, and it deregisters when the slot is
 * dropped or on disposal. HandleOverload latches the flag true. Clearing it runs
 * ResetLatchedOverloadCallback.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Metering;
using PRIRORA.UtilsLib.Ranges;

namespace TempestDante.IODevice
{
    internal sealed class SignalOverloadListenerFlagDeviceParameter : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
    {
        private SignalOverloadListenerRegistry _registry;

        private System.Func<IHandlesSignalOverload, bool> _resetLatchedOverload;

        public SignalOverloadListenerFlagDeviceParameter(ParameterContext context, SignalOverloadListenerRegistry registry) : base(context)
        {
            Name = context.Name;
            _registry = registry;
        }
        
        /// <summary>
        /// Exposes the base's cached slot, which is -1 when no slot is known.
        /// </summary>
        int IHandlesSignalOverload.MeterSlotNumber => CachedMeterSlotNumber;

        void IHandlesSignalOverload.HandleOverload()
        {
            // Sets the formatted value to true locally rather than through a request, since
            // RequestSet refuses true.
            ApplyFormattedValue(true, true);
        }

        public System.Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback
        {
            get { return _resetLatchedOverload; }
            set
            {
                _resetLatchedOverload = value;
            }
        }

        protected override void OnSlotNumberInvalidated()
        {
            _registry?.DeregisterHandler(this);
        }

        protected override void OnSlotNumberValidated()
        {
            _registry?.RegisterHandler(this);
        }

        protected override bool ResetLatchedOverload()
        {
            // A null callback and a callback returning false both give false.
            return ResetLatchedOverloadCallback?.Invoke(this) == true;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ResetLatchedOverloadCallback = null;
                    // Deregisters even if no slot was validated. Clearing the registry then makes
                    // the later slot callbacks do nothing, including the invalidation that base
                    // disposal triggers by setting MeterSlotParameter to null.
                    _registry?.DeregisterHandler(this);
                    _registry = null;
                }
            }
            finally 
            {
                base.Dispose(disposing);    
            }
        }
    }
}
