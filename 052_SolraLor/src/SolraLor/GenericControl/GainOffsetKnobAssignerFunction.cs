namespace SolraLor.GenericControl
{
	using System;
	using PRIRORA.GenericFunctionLib;
	using PRIRORA.NetworkTypes;
	using PRIRORA.UtilsLib;
	using PRIRORA.SolraLor.GenericControl;

	/// <summary>A knob assigner function that applies a gain offset to displayed and input values.</summary>
	internal sealed class GainOffsetKnobAssignerFunction: ActionLinkableKnobGenericAssignerFunction
	{
		private double offset = 0;
		/// <summary>
		/// Guards Offset so range shifting, input removal and output addition all see one
		/// consistent offset value.
		/// </summary>
		private readonly object offsetLock = new object();

		/// <summary>Construct.</summary>
		/// <param name="functionId">The function Id.</param>
		/// <param name="displayAs">Specifies how to display values.</param>
		/// <param name="legends">The initial legend(s).</param>
		/// <param name="function">The function to manage.</param>
		/// <param name="initialValue">The initial value.</param>
		public GainOffsetKnobAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RealGenericFunction function, double initialValue)
			: base(functionId, displayAs, legends, function, false, ScaleType.Linear, initialValue, DisplayUnits.DisplayUnitsUnknown)
		{
		}

		public double Offset
		{
			get
			{
				return offset;
			}

			private set
			{
				offset = value;
			}
		}

		/// <summary>Subscribe to the offset changes of <paramref name="offsetter" />.</summary>
		/// <param name="offsetter">The offsetter, for instance a gain offsetter.</param>
		public void AttachOffsetter(IOffsetsValue<double> offsetter)
		{
			// Subscribes without ever unsubscribing, so the offsetter keeps this function
			// reachable; calling twice subscribes twice.
			offsetter.OffsetChanged += HandleOffsetChanged;
		}

		/// <summary>Takes the new offset and refreshes the outputs.</summary>
		/// <param name="sender">The offsetter.</param>
		/// <param name="e">The event args.</param>
		private void HandleOffsetChanged(object sender, EventArgs e)
		{
			var offsetter = sender as IOffsetsValue<double>;
			PriroraAssert.Assert(offsetter != null);
			lock (offsetLock)
			{
				// Re-prepares without display and refreshes outputs under the lock, so the shifted
				// ranges and outputs match the new offset.
				Offset = offsetter.Offset;
				this.PrepareAgainNoDisplay();
				GenericFunction.RefreshOutputs();
			}
		}

		/// <summary>Collate prepare data, shifting the ranges by the offset.</summary>
		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();
			var prepareData = this.PrepareData as RealPrepareEventArgs;
			if (prepareData == null)
			{
				return;
			}
			lock (offsetLock)
			{
				// All four range limits move by the offset; for example, range -10..60 with offset
				// 6 becomes -4..66.
				prepareData.ScaledMax += Offset;
				prepareData.ScaledMin += Offset;
				prepareData.TravelMax += Offset;
				prepareData.TravelMin += Offset;
			}
		}

		/// <summary>Removes the offset from the input value before the base action.</summary>
		/// <param name="currentDisplayValue">The current display value.</param>
		/// <param name="currentUngroupedValue">The current ungrouped value.</param>
		/// <param name="linkedRawInputVal">The raw input value.</param>
		/// <param name="ignoreAction">Set by the base action.</param>
		/// <returns>The result of the base action.</returns>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			lock (offsetLock)
			{
				// Input arrives in offset units and is stored without offset; with offset 6, an
				// input of 20 stores 14. Assumes a RealValueEventArgs, otherwise it throws
				// NullReferenceException.
				var v = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, v, out ignoreAction);
			}
		}

		/// <summary>Adds the offset to the values before the base conversion.</summary>
		/// <param name="currentDisplayVal">The current display value.</param>
		/// <param name="currentUngroupedVal">The current ungrouped value.</param>
		/// <param name="currentVal">The current value.</param>
		/// <returns>The result of the base conversion.</returns>
		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			lock (offsetLock)
			{
				// Reverse of AssignerAction: stored 14 with offset 6 shows as 20.
				var v1 = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
				var v2 = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
				return base.ConvertToOutput(v1, currentUngroupedVal, v2);
			}
		}

		/// <summary>Get the linked input value with the offset added.</summary>
		/// <param name="inputFunctionPreviousDisplayValue">The previous display value.</param>
		/// <param name="inputFunctionNewDisplayValue">The new display value.</param>
		/// <param name="inputFunctionNewUngroupedValue">The new ungrouped value.</param>
		/// <param name="rawInputValue">The raw input value.</param>
		/// <returns>The linked input value.</returns>
		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue,
			ValueEventArgs inputFunctionNewDisplayValue,
			ValueEventArgs inputFunctionNewUngroupedValue,
			ValueEventArgs rawInputValue)
		{
			var inputValue = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
			var rve = inputValue as RealValueEventArgs;
			if (rve != null)
			{
				// Reads Offset without taking offsetLock, unlike the other overrides.
				inputValue = new RealValueEventArgs(rve.RealValue + Offset);
			}
			else
			{
				PriroraAssert.Assert(false);
			}
			return inputValue;
		}
	}
}
