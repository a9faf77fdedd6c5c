/*
 * Adds an UpdatingHardware event to the bool parameter-control function that fires just before the
 * base class updates the hardware. Subscribers are held in one delegate field, which is changed
 * only through the thread-safe add and remove helpers.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl.GenericFunctions
{
	public class BoolParameterControlBoolGenericFunction : ParameterControlBoolGenericFunction
	{
		private EventHandler? updateHardware;

		// Initialise me, publically.
		[SuppressMessage( "Microsoft.Usage",
		                  "CA2214:DoNotCallOverridableMethodsInConstructors" ) ]
		public BoolParameterControlBoolGenericFunction( [NotNull] FunctionId functionId, [NotNull] string[] legends,
		                                                AutoSection autoSection,
		                                                bool defaultValue = false )
			: base( functionId, legends, autoSection, defaultValue )
		{
			PriroraAssert.Assert( functionId is object );
			PriroraAssert.Assert( legends is object );
		}

		[SuppressMessage( "Microsoft.Design",
		                  "CA1030:UseEventsWhereAppropriate" ) ]
		public event EventHandler UpdatingHardware
		{
			add => EventHandlerExtensions.ThreadSafeAdd( ref updateHardware, value );
			remove => EventHandlerExtensions.ThreadSafeRemove( ref updateHardware, value );
		}

		[ DebuggerStepThrough ]
		private void RaiseUpdatingHardware()
		{
			// With no subscribers the field is null, so nothing is raised.
			updateHardware?.Invoke( this, EventArgs.Empty );
		}

		protected override void UpdateHardware()
		{
			// Raised first, so handlers run before the base hardware update rather than after it.
			RaiseUpdatingHardware();
			base.UpdateHardware();
		}
	}
}
