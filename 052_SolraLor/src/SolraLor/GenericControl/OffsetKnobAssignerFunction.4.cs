/*
 * A knob assigner that shifts a real value by an offset taken from an IOffsetsValue<double>
 * source. After SubscribeToOffset, each OffsetChanged stores the new Offset, re-prepares without
 * display and refreshes outputs. The offset is subtracted from raw input before the base action.
 * It is added to outputs, to linked input values and to the prepared scale and travel limits. This
 * way the knob keeps the unshifted value while the outside sees the shifted one. _offsetLock
 * serialises offset updates against prepare, action and output conversion.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
	internal sealed class OffsetKnobAssignerFunction : ActionLinkableKnobGenericAssignerFunction
	{
		private readonly object _offsetLock = new object();
		private double _offset;

		public OffsetKnobAssignerFunction(FunctionId functionId, DisplayAs displayAs,
			string[] names, RealGenericFunction function, double timeConstant)
			: base(functionId, displayAs, names, function,
			false, ScaleType.Linear, timeConstant, DisplayUnits.None)
		{
		}

		public double Offset
		{
			get { return _offset; }
			private set { _offset = value; }
		}

		public void SubscribeToOffset(IOffsetsValue<double> offsetSource)
		{
			offsetSource.OffsetChanged += OnOffsetChanged;
		}
		private void OnOffsetChanged(object sender, EventArgs e)
		{
			var offsetFunction = sender as IOffsetsValue<double>;
			PriroraAssert.Assert(offsetFunction is not null);

			// The lock also covers the re-prepare and refresh, so they use the offset just stored.
			lock (_offsetLock)
			{
				Offset = offsetFunction.Offset;
				PrepareAgainNoDisplay();
				GenericFunction.RefreshOutputs();
			}
		}
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();

			var realPrepareData = PrepareData as RealPrepareEventArgs;
			// Prepare data that is not real is left unshifted.
			if (realPrepareData is null)
				return;

			lock (_offsetLock)
			{
				// Example: with Offset 6 and a scaled range of -10 to 10, the prepared range
				// becomes -4 to 16; the travel limits move the same way.
				realPrepareData.ScaledMax += Offset;
				realPrepareData.ScaledMin += Offset;
				realPrepareData.TravelMax += Offset;
				realPrepareData.TravelMin += Offset;
			}
		}
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool handleActionCallScheduled)
		{
		    lock (_offsetLock)
			{
                // Example: a raw input of 8 with Offset 6 reaches the base as 2, and
                // ConvertToOutput adds the 6 back.
                RealValueEventArgs linkedRawInputValDeducted = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputValDeducted, out handleActionCallScheduled);
			}
		}
		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal,
			ValueEventArgs currentVal)
		{
			lock (_offsetLock)
			{ 
                RealValueEventArgs currentDisplayValCorrected = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
			    RealValueEventArgs currentVaCorrected = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
			    return base.ConvertToOutput(currentDisplayValCorrected, currentUngroupedVal, currentVaCorrected);
			}
		}
		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
			ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue,
			ValueEventArgs rawInputValue)
		{
			ValueEventArgs e = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue,
				inputFunctionNewUngroupedValue, rawInputValue);

			// A value that is not real is returned unchanged after the assert.
			var realValue = e as RealValueEventArgs;
			if (realValue is not null)
				e = new RealValueEventArgs(realValue.RealValue + Offset);
			else
				PriroraAssert.Assert(false);

			return e;
		}
	}
}
