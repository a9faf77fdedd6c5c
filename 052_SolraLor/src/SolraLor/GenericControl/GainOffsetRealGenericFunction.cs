/*
 * Holds a gain offset whose knob assigner, lack of storage and link-to grouping are all fixed in
 * the constructor. Each hardware update runs the base update first and then raises OffsetChanged.
 * Offset reads back the current real value.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.UtilsLib.Extensions;

namespace SolraLor.GenericControl
{
	internal sealed class GainOffsetRealGenericFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
	{
		private EventHandler? offsetChanged;

		public GainOffsetRealGenericFunction( FunctionId nameToken )
			: base( 0 )
		{
			SetFunctions(
				new KnobGenericAssignerFunction( nameToken, DisplayAs.Knob, legends, this, false ),
				new NoGenericStorage( this ),
				new LinkToMasterSlaveGenericGrouping( this ) );

			// Called after SetFunctions, because GenericAssignerFunction is the assigner installed
			// there.
			GenericAssignerFunction.SetInputValidity( InputValidity.Both, true );
		}

		/// <summary>
		/// Static initializers run before any instance constructor, so the constructor above can
		/// use these legends even though they are declared below it.
		/// </summary>
		private static readonly string[] legends = new[] {"GnOf", "Gain offset"};

		protected override void UpdateHardware()
		{
			base.UpdateHardware();
			// Raised only after the base update has returned.
			RaiseOffsetChanged();
		}

		public double Offset => CurrentRealValue.RealValue;

		public event EventHandler? OffsetChanged
		{
			add => EventHandlerExtensions.ThreadSafeAdd( ref offsetChanged, value );
			remove => EventHandlerExtensions.ThreadSafeRemove( ref offsetChanged, value );
		}

		private void RaiseOffsetChanged()
		{
			offsetChanged?.Invoke( this, EventArgs.Empty );
		}
	}
}
