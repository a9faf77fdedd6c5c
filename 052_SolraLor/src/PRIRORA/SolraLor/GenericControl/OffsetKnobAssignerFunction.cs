/*
 * Shifts a linear knob assigner by an offset copied from an IOffsetsValue<double> source. Raw
 * input has the offset subtracted before the base assigner runs. Outputs and linked input values
 * get it added back, and the prepared scale and travel limits move by it. On OffsetChanged the new
 * offset is stored, prepare data is rebuilt and outputs are refreshed, all under syncRoot.
 */
using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class OffsetKnobAssignerFunction : ActionLinkableKnobGenericAssignerFunction
#pragma warning restore 1591
	{
		public OffsetKnobAssignerFunction(
			FunctionId functionId,
			DisplayAs displayAs,
			string[] legends,
			RealGenericFunction genFunc,
			double travelMultiplier)
			: base(
				functionId,
				displayAs,
				legends,
				genFunc,
				false,
				ScaleType.Linear,
				travelMultiplier)
		{
		}

		public double Offset { get; private set; }

		/// <summary>
		/// Each call adds another subscription, so attaching the same source twice runs the handler
		/// twice per change.
		/// </summary>
		public void AttachOffsetSource(IOffsetsValue<double> offsetSource)
		{
			offsetSource.OffsetChanged += OnOffsetChanged;
		}

		private void OnOffsetChanged(object sender, EventArgs e)
		{
			// The sender must implement IOffsetsValue<double>, since Offset is read from it.
			var offsetSource = sender as IOffsetsValue<double>;
			PriroraAssert.Assert(offsetSource != null);
			lock (syncRoot)
			{
				Offset = offsetSource.Offset;
				PrepareAgainNoDisplay();
				GenericFunction.RefreshOutputs();
			}
		}

		// This object is used for locking the Offset, which is accessed from different threads.
		// Lock syncRoot BEFORE updating or using the Offset.
		private readonly object syncRoot = new object();

		/// <inheritdoc/>
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();
			
			var prepareData = PrepareData as RealPrepareEventArgs;
			if (prepareData == null)
			{
				return;
			}

			lock (syncRoot)
			{
				// Example: with an offset of 10, a scale of 0 to 100 becomes 10 to 110, and the
				// travel limits move the same way.
				prepareData.ScaledMax += Offset;
				prepareData.ScaledMin += Offset;
				prepareData.TravelMax += Offset;
				prepareData.TravelMin += Offset;
			}
		}

		/// <inheritdoc/>
		public override ValueEventArgs AssignerAction(
			ValueEventArgs currentDisplayValue,
			ValueEventArgs currentUngroupedValue,
			ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			lock (syncRoot)
			{
				// Example: a raw input of 35 with an offset of 10 reaches the base as 25. The
				// input must be a RealValueEventArgs, or the cast throws.
				var inputWithoutOffset = new RealValueEventArgs(
					 ((RealValueEventArgs)  linkedRawInputVal
						).RealValue - Offset);
				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, inputWithoutOffset, out ignoreAction);
			}
		}

		/// <inheritdoc/>
		public override ValueEventArgs ConvertToOutput(
			ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			lock (syncRoot)
			{
				// Example: 25 with an offset of 10 is output as 35 for both the display value and
				// the value; the ungrouped value passes through unshifted.
				var displayValueWithOffset = new RealValueEventArgs(((RealValueEventArgs)currentDisplayVal).RealValue + Offset);
				var valueWithOffset = new RealValueEventArgs(((RealValueEventArgs)currentVal).RealValue + Offset);
				return base.ConvertToOutput(displayValueWithOffset, currentUngroupedVal, valueWithOffset);
			}
		}

		/// <inheritdoc/>
		protected override ValueEventArgs GetLinkedInputValue(
			ValueEventArgs inputFunctionPreviousDisplayValue,
			ValueEventArgs inputFunctionNewDisplayValue,
			ValueEventArgs inputFunctionNewUngroupedValue,
			ValueEventArgs rawInputValue)
		{
			var result =
				base.GetLinkedInputValue(
					inputFunctionPreviousDisplayValue,
					inputFunctionNewDisplayValue,
					inputFunctionNewUngroupedValue,
					rawInputValue);
			var resultReal = result as RealValueEventArgs;

			if (resultReal != null)
			{
				result = new RealValueEventArgs(resultReal.RealValue + Offset);
			}
			else
			{
				PriroraAssert.Assert(false);
			}

			return result;
		}

	}
}
