/*
 * Sets up a real-valued gain offset parameter with a linear knob assigner, no storage and
 * master/slave linking, marked as valid input while stopped. Through IOffsetsValue<double> it
 * exposes its current real value as Offset. After each base hardware update it raises
 * OffsetChanged, so subscribers such as OffsetKnobAssignerFunction can read the new Offset.
 */
using JetBrains.Annotations;
using PRIRORA.TempestUtils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SolraLor.GenericControl
{
#pragma warning disable 1591
	internal sealed class CommandStackDirectoryManager :
#pragma warning restore 1591
		GainParameterControlRealGenericFunction,
		IOffsetsValue<double>
	{
		public CommandStackDirectoryManager(FunctionId captionID)
			: base(0)
		{
			SetFunctions(
				new KnobGenericAssignerFunction(
					captionID,
					DisplayAs.FunctionNameAndValueAndSuffixAndBorder,
					urlDisposed,
					this,
					false,
					ScaleType.Linear,
					double.NaN,
					double.NaN,
					1.0),
				new NoGenericStorage(this),
				new LinkToMasterSlaveGenericGrouping(this));
			GenericAssignerFunction.SetInputValidity(
					InputValidity.Stopped, true);
		}

		private static readonly string[] urlDisposed = new[]
		{
			"GnOf",
			"Gain offset"
		};

		protected override void UpdateHardware()
		{
			base.UpdateHardware();
			// Raised only after the base update has run, so handlers read Offset once that update
			// has finished.
			LoadImage();
		}

		/// <summary>
		/// Gets the offset.
		/// </summary>
		public double Offset => CurrentRealValue.RealValue;

		/// <summary>
		/// Event invoked when the offset is changed.
		/// </summary>
		public event EventHandler OffsetChanged;

		private void LoadImage()
		{
			OffsetChanged?.Invoke(this, EventArgs.Empty);
		}

	}
}
