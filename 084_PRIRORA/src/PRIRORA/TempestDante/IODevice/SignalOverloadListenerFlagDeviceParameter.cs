/*
 * A flag parameter that is set to true when its meter slot reports overload and is cleared through
 * a callback the caller supplies. It registers with the listener registry when the base validates
 * its slot number and deregisters when the slot is invalidated or on disposal, so it stays
 * registered only while its slot number is valid. ResetLatchedOverload delegates to the callback
 * and reports false when none is set.
 */
using System;

using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Metering;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// A signal overload flag parameter driven by the overload state of an associated meter.
    /// </summary>
    sealed class SignalOverloadListenerFlagDeviceParameter : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
    {
        /// <summary>
        /// Set to null on disposal; the null-conditional calls below then make later slot
        /// notifications do nothing.
        /// </summary>
        private SignalOverloadListenerRegistry _signalOverloadListenerRegistry;

        private Func<IHandlesSignalOverload, bool> _resetLatchedOverloadCallback;
        #region Constructors
        /// <summary>
        /// Initialize a new instance of the <see cref="SignalOverloadListenerFlagDeviceParameter"/> class.
        /// </summary>
        /// <param name="parameterContext">The device parameter context.</param>
        /// <param name="signalOverloadListenerRegistry">The signal overload listener registry.</param>
        public SignalOverloadListenerFlagDeviceParameter(ParameterContext parameterContext, SignalOverloadListenerRegistry signalOverloadListenerRegistry) : base(parameterContext)
        {
            Name = parameterContext.Name;
            _signalOverloadListenerRegistry = signalOverloadListenerRegistry;
        }
        #endregion
        #region IHandlesSignalOverload Members

        /// <summary>
        /// The registry reads the cached slot number through this, so it matches the value current
        /// at the last validation.
        /// </summary>
        int IHandlesSignalOverload.MeterSlotNumber => CachedMeterSlotNumber;

        /// <summary>
        /// Overload only ever sets the flag to true; clearing it goes through ResetLatchedOverload.
        /// </summary>
        void IHandlesSignalOverload.HandleOverload() => ApplyFormattedValue(true);
        #endregion Members
        #region Properties

        /// <summary>
        /// Gets or sets the callback to clear the latched signal overload indicator on the associated meter.
        /// </summary>
        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback
        {
            get
            {
                return _resetLatchedOverloadCallback;
            }
            set
            {
                _resetLatchedOverloadCallback = value;
            }
        }
        #endregion Properties
        #region Methods

        protected override void OnSlotNumberInvalidated()
        {
            // The field is read once into a local, so the null check and the call use the same
            // reference.
            SignalOverloadListenerRegistry signalOverloadListenerRegistry = _signalOverloadListenerRegistry;
            signalOverloadListenerRegistry?.DeregisterHandler(this);
        }

        protected override void OnSlotNumberValidated()
        {
            SignalOverloadListenerRegistry signalOverloadListenerRegistry = _signalOverloadListenerRegistry;
            signalOverloadListenerRegistry?.RegisterHandler(this);
        }

        protected override bool ResetLatchedOverload()
        {
            var resetLatchedOverload = ResetLatchedOverloadCallback;
            // With no callback assigned, the reset reports failure instead of throwing.
            return resetLatchedOverload != null && resetLatchedOverload(this);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The callback is dropped and the handler deregistered before base disposal.
                    // Nulling the registry stops any later slot validation from registering again.
                    ResetLatchedOverloadCallback = null;
                    var signalOverloadListenerRegistry = _signalOverloadListenerRegistry;
                    signalOverloadListenerRegistry?.DeregisterHandler(this);
                    _signalOverloadListenerRegistry = null;
                }
            }
            finally
            {
                // The finally block makes base disposal run even if deregistration throws.
                base.Dispose(disposing);
            }
        }
        #endregion Methods
    }
}
