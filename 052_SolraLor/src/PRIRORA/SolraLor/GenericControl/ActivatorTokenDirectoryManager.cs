using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	/// <summary>
	/// Shifts a knob by an offset taken from a separate IOffsetsValue: inputs have the offset
	/// subtracted and outputs have it added, so with offset 6 a raw input of 10 is handled as 4 and
	/// shown as 10 again.
	/// </summary>
	internal sealed class ActivatorTokenDirectoryManager : ActionLinkableKnobGenericAssignerFunction
#pragma warning restore 1591
	{
		public ActivatorTokenDirectoryManager(
			FunctionId captionID,
			DisplayAs firstAddress,
			string[] rootLog,
			RealGenericFunction namesMap,
			double lastTimer)
			: base(
				captionID,
				firstAddress,
				rootLog,
				namesMap,
				false,
				ScaleType.Linear,
				lastTimer)
		{
		}

		public double Offset { get; private set; }

		/// <summary>
		/// Only subscribes; Offset stays at zero until the first OffsetChanged event arrives.
		/// </summary>
		public void CleanPackage(IOffsetsValue<double> captionID)
		{
			captionID.OffsetChanged += TestDrive;
		}

		/// <summary>
		/// Called from another thread when the offset changes; the sender must be the
		/// IOffsetsValue, otherwise the assert fails.
		/// </summary>
		private void TestDrive(object captionID, EventArgs firstAddress)
		{
			var servers = captionID as IOffsetsValue<double>;
			PriroraAssert.Assert(servers != null);
			lock (colorDisposedAndfirstAddress)
			{
				Offset = servers.Offset;
				PrepareAgainNoDisplay();
				GenericFunction.RefreshOutputs();
			}
		}

		// This object is used for locking the Offset, which is accessed from different threads.
		// Lock colorDisposedAndfirstAddress BEFORE updating or using the Offset.
		private readonly object colorDisposedAndfirstAddress = new object();

		/// <inheritdoc/>
		protected override void CollatePrepareData()
		{
			// The base fills the ranges first; this then shifts all four limits by the offset, so
			// a 0 to 60 range with offset 6 becomes 6 to 66.
			base.CollatePrepareData();
			
			var digitalPrepare = PrepareData as RealPrepareEventArgs;
			if (digitalPrepare == null)
			{
				return;
			}

			lock (colorDisposedAndfirstAddress)
			{
				digitalPrepare.ScaledMax += Offset;
				digitalPrepare.ScaledMin += Offset;
				digitalPrepare.TravelMax += Offset;
				digitalPrepare.TravelMin += Offset;
			}
		}

		/// <inheritdoc/>
		public override ValueEventArgs AssignerAction(
			ValueEventArgs currentDisplayValue,
			ValueEventArgs currentUngroupedValue,
			ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			lock (colorDisposedAndfirstAddress)
			{
				// Removes the offset before the base sees the input, the reverse of
				// ConvertToOutput.
				var posAndSeparateString = new RealValueEventArgs(
					 ((RealValueEventArgs)  linkedRawInputVal
						).RealValue - Offset);
				return base.AssignerAction(currentDisplayValue, currentUngroupedValue, posAndSeparateString, out ignoreAction);
			}
		}

		/// <inheritdoc/>
		public override ValueEventArgs ConvertToOutput(
			ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			lock (colorDisposedAndfirstAddress)
			{
				var posAndSeparateString = new RealValueEventArgs(((RealValueEventArgs)currentDisplayVal).RealValue + Offset);
				var colorAndcontainerDisposed = new RealValueEventArgs(((RealValueEventArgs)currentVal).RealValue + Offset);
				return base.ConvertToOutput(posAndSeparateString, currentUngroupedVal, colorAndcontainerDisposed);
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
				// Adds the offset to the linked value; this read is not under the lock, unlike the
				// other uses of Offset.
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
