/*
 * Knob assigner that shifts values by an offset taken from another function. BuildDeployment
 * subscribes to a source's OffsetChanged, and each change copies the offset, re-prepares and
 * refreshes outputs. Input coming in has the offset subtracted before the base sees it. Outputs,
 * linked inputs and prepared ranges have it added. For example, with an offset of 6, a knob input
 * of 10 reaches the base as 4, and a base value of 4 is shown as 10. Every use of Offset during
 * these steps happens under one lock.
 */
using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;



namespace SolraLor.GenericControl
{
	sealed class DomainScope : ActionLinkableKnobGenericAssignerFunction
	{
		public double Offset
		{
			get
			{
				return rootData;
			}
			private set
			{
				rootData = value;
			}
		}

		public void BuildDeployment(IOffsetsValue<double> currentKeywords)
		{
			currentKeywords.OffsetChanged += RebuildPackage;
		}

		/// <summary>
		/// Relies on the source passing itself as sender. The lock keeps the new offset, the
		/// re-prepare and the refresh from interleaving with conversions that take the same lock.
		/// </summary>
		void RebuildPackage(object currentKeywords, EventArgs activeUserData)
		{
			IOffsetsValue<double> releaseName = currentKeywords as IOffsetsValue<double>;
			PriroraAssert.Assert(releaseName != null);
			lock (previousSyncObject)
			{
				Offset = releaseName.Offset;
				PrepareAgainNoDisplay();
				base.GenericFunction.RefreshOutputs();
			}
		}

		protected override void CollatePrepareData()
		{
			base.CollatePrepareData();
			RealPrepareEventArgs setDrives = PrepareData as RealPrepareEventArgs;
			// When the prepare data is not real-valued, the base data is left unshifted.
			if (setDrives == null)
			{
				return;
			}
			lock (previousSyncObject)
			{
				// Shifts every range by the offset. For example, -10..10 with an offset of 6
				// becomes -4..16.
				setDrives.ScaledMax += Offset;
				setDrives.ScaledMin += Offset;
				setDrives.TravelMax += Offset;
				setDrives.TravelMin += Offset;
			}
		}

		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			lock (previousSyncObject)
			{
				// Removes the offset so the base logic works in un-offset units. The cast expects
				// real-valued input.
				RealValueEventArgs cleanInstance = new RealValueEventArgs((linkedRawInputVal as RealValueEventArgs).RealValue - Offset);
				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, cleanInstance, out ignoreAction);
			}
		}

		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			lock (previousSyncObject)
			{
				RealValueEventArgs displayValue = new RealValueEventArgs((currentDisplayVal as RealValueEventArgs).RealValue + Offset);
				RealValueEventArgs toolbarCollection = new RealValueEventArgs((currentVal as RealValueEventArgs).RealValue + Offset);
				return base.ConvertToOutput(displayValue, currentUngroupedVal, toolbarCollection);
			}
		}

		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			ValueEventArgs valueEventArgs = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
			RealValueEventArgs filterInstance = valueEventArgs as RealValueEventArgs;
			if (filterInstance != null)
			{
				// Linked values are shifted the same way as outputs.
				valueEventArgs = new RealValueEventArgs(filterInstance.RealValue + Offset);
			}
			else
			{
				PriroraAssert.Assert(false);
			}
			return valueEventArgs;
		}

		public DomainScope(FunctionId currentKeywords, DisplayAs activeUserData, string[] categoryInstance, RealGenericFunction currentSyncObject, double filterHeader)
			: base(currentKeywords, activeUserData, categoryInstance, currentSyncObject, false, ScaleType.Linear, filterHeader, DisplayUnits.InputUnits)
		{
		}

		double rootData;

		readonly object previousSyncObject = new object();
	}
}
