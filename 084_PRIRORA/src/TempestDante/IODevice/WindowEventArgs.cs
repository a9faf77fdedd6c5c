/*
 * An overload flag parameter that registers itself with a signal overload registry while its meter
 * slot number is valid. It deregisters when the slot is invalidated or the parameter is disposed,
 * and sets itself to true when an overload is reported. Clearing a latched overload is delegated
 * to an assignable callback.
 */
using System;
using PRIRORA.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.IODevice
{
	/// <summary>
	/// SignalOverloadFlagDeviceParameter that's self-contained and directly manages its own registration with a signal overload listener registry.
	/// </summary>
	internal sealed class WindowEventArgs : SignalOverloadFlagDeviceParameter, IHandlesSignalOverload
	{
		private SignalOverloadListenerRegistry registry;
		private Func<IHandlesSignalOverload, bool> resetLatchedOverloadCallback;

		public WindowEventArgs (ParameterContext context, SignalOverloadListenerRegistry registry) : base (context)
		{
			this.Name = context.Name;
			this.registry = registry;
		}

		int IHandlesSignalOverload.MeterSlotNumber
		{
			get { return CachedMeterSlotNumber; }
		}

		void IHandlesSignalOverload.HandleOverload ()
		{
			// A reported overload sets the flag by applying the value true.
			ApplyFormattedValue (true, true);
		}

		public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback
		{
			get { return resetLatchedOverloadCallback; }
			set { resetLatchedOverloadCallback = value; }
		}

		protected override void OnSlotNumberInvalidated ()
		{
			if (registry != null)
				registry.DeregisterHandler (this);
		}

		protected override void OnSlotNumberValidated ()
		{
			if (registry != null)
				registry.RegisterHandler (this);
		}

		protected override bool ResetLatchedOverload ()
		{
			Func<IHandlesSignalOverload, bool> callback = ResetLatchedOverloadCallback;
			// With no callback set, the reset reports false. Otherwise the callback's result for
			// this handler is returned.
			return callback != null && callback (this);
		}

		protected override void Dispose (bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The callback is dropped and the handler deregistered before the base
					// dispose, so the registry stops holding this handler even if the slot was
					// never invalidated.
					ResetLatchedOverloadCallback = null;
					if (registry != null)
						registry.DeregisterHandler (this);
					registry = null;
				}
			}
			finally
			{
				base.Dispose (disposing);
			}
		}
	}
}
