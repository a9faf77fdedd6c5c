/*
 * Publishes a gain offset through IOffsetsValue<double>: a linear dB knob starting at 0, with no
 * storage and master/slave grouping, whose current real value is exposed as Offset. Each hardware
 * update raises OffsetChanged. An OffsetKnobAssignerFunction that has subscribed through
 * SubscribeToOffset reacts by shifting its own range, input and output by that value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal sealed class GainOffsetFunction : GainParameterControlRealGenericFunction, IOffsetsValue<double>
    {
		private static readonly string[] Names = new[]
		{"GnOf", "Gain offset"};

		public GainOffsetFunction(FunctionId functionId)
			: base(0.0d)
		{
			var gain = new KnobGenericAssignerFunction(functionId, DisplayAs.Db, Names, this, false,
				ScaleType.Linear, double.NaN, double.NaN, 1d, DisplayUnits.None);

			SetFunctions(gain, new NoGenericStorage(this),new LinkToMasterSlaveGenericGrouping(this));
			((AssignerFunction)GenericAssignerFunction).SetInputValidity(InputValidity.ValidIdOnly, true);
		}

		protected override void UpdateHardware()
		{
			base.UpdateHardware();

			// Raised on every hardware update, even when the value has not changed, so subscribers
			// re-read Offset each time.
			RaiseOffsetValueChangedEventImp();
		}

		public double Offset
		{
			get { return CurrentRealValue.RealValue; }
		}

		public event EventHandler OffsetChanged;

		private void RaiseOffsetValueChangedEventImp()
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler eh = OffsetChanged;
			if (eh is not null)
				eh(this, EventArgs.Empty);
		}
	}
}
