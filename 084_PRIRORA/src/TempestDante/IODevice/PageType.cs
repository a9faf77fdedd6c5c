/*
 * A signal-overload flag parameter that sets its value to true when the registry reports an
 * overload, and resets the latch through an assignable callback. It registers with the registry
 * when its slot number becomes valid and deregisters when the slot becomes invalid or on disposal.
 * Registration therefore follows slot validity, and the registry reads the slot through
 * MeterSlotNumber.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Metering;
using System;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Represents channel signal overload state.
	/// The metering value of this is irrelevant; when overload occurs, a flag is asserted.  This device can be reset using its callbacks.
	/// </summary>
	internal sealed class PageType : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
	{
		SignalOverloadListenerRegistry registry;

		#region Constructors

        public PageType(ParameterContext key, SignalOverloadListenerRegistry registry) : base(key)
		{
			this.Name = key.Name;
			this.registry = registry;
		}

		#endregion

		#region Properties - IHandlesSignalOverload

		int IHandlesSignalOverload.MeterSlotNumber
		{
			// Exposes the base class's cached slot number to the registry.
			get { return CachedMeterSlotNumber; }
		}

		#endregion

		#region Methods - IHandlesSignalOverload

		void IHandlesSignalOverload.HandleOverload( )
		{
			ApplyFormattedValue( true );
		}

		#endregion

        #region Fields

		Func<IHandlesSignalOverload, bool> resetLatchedOverloadCallback;

        #endregion

        #region Properties

        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback
        {
            get { return resetLatchedOverloadCallback; }
            set { resetLatchedOverloadCallback = value; }
        }

        #endregion

		protected override void OnSlotNumberInvalidated()
		{
			this.registry?.DeregisterHandler(this);
		}

		protected override void OnSlotNumberValidated()
		{
			this.registry?.RegisterHandler(this);
		}

		protected override bool ResetLatchedOverload( )
		{
		    Func<IHandlesSignalOverload, bool> callback = ResetLatchedOverloadCallback;
            // With no callback assigned, the reset reports false instead of throwing.
            return callback != null && callback( this );
		}

		#region Methods - Disposal

		protected override void Dispose( bool disposing )
		{
			try
			{
				if ( disposing )
				{
					// The callback and registry are released before base disposal; because
					// registry is set to null, the null-conditional call makes a second disposal
					// skip deregistering.
					ResetLatchedOverloadCallback = null;
                    this.registry?.DeregisterHandler(this);
					this.registry = null;
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#endregion
	}
}
