using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// A knob function which is only valid to change to some of the defined inputs into the execution function
	/// </summary>
	public class RestrictedInputKnobGenericAssignerFunction : KnobGenericAssignerFunction
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("RestrictedInputKnobGenericAssignerFunction");

		private readonly RestrictedInputIntRealGenericFunction restrictedInputFunction;


		/// <summary>
		/// functionId identifies the function
		/// displayAs indicates how to display raw values received by the function - see DisplayAs for valid values
		/// legends are used if displayAs is DisplayAsGenericText else names the discrete values - see DisplayAs for valid values
		/// genFunc is the generic function that is called to return the value we can output and gives the valid input values
		/// </summary>
		public RestrictedInputKnobGenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, RestrictedInputIntRealGenericFunction genFunc,
			bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN,
			double accelerateAbove = double.NaN,
			double travelMultiplier = 1.0,
			DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown)
			: base(functionId, displayAs, legends, genFunc, inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits)
		{
			this.restrictedInputFunction = genFunc;
		}

		public RestrictedInputKnobGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs,
			string[] legends, RestrictedInputIntRealGenericFunction genFunc, bool inverted = false, ScaleType scale = ScaleType.Linear,
			double accelerateBelow = double.NaN,
			double accelerateAbove = double.NaN,
			double travelMultiplier = 1.0,
			DisplayUnits displayUnits = DisplayUnits.DisplayUnitsUnknown) : this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc,
				inverted, scale, accelerateBelow, accelerateAbove, travelMultiplier, displayUnits)
		{ }

		protected override void CollatePrepareData()
		{
			// Existing prepare data of another type is replaced with a restricted one.
			RestrictedRealPrepareEventArgs prep = this.PrepareData as RestrictedRealPrepareEventArgs;

			if (prep == null)
			{
				prep = new RestrictedRealPrepareEventArgs();
				this.PrepareData = prep;
			}

			// Provide the valid input values in the preparation data
			if (null != restrictedInputFunction)
			{
				// Valid values are filled in before the base collates, so the base sees them.
				prep.ValidValues = this.restrictedInputFunction.ValidInputValues;
			}

			base.CollatePrepareData();
		}

		/// <summary>
		/// processes input on ther RestrictedInput function after linked funcs have been resolved
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			// The base result is checked after knob handling, so acceleration and scaling are
			// already applied.
			ValueEventArgs val = base.AssignerAction(currentDisplayValue, currentUngroupedValue, linkedRawInputVal, out ignoreAction);

			RealValueEventArgs realVal = val as RealValueEventArgs;
			if (realVal == null)
			{
				// A non-real result is passed through with the base's ignoreAction, not rejected.
				trace.TraceEvent(TraceEventType.Error, 0, "Invalid ValueEventArgs.");
				return val;
			}

			// Check the input against valid values from the restrictedInputFunction
			HashSet<double> validInputValues = this.restrictedInputFunction.ValidInputValues;
			if (null != validInputValues)
			{
				// Only an exact match in the valid set lets the action through; the base's ignore
				// is kept either way. A null set accepts all values.
				ignoreAction = ignoreAction || !validInputValues.Contains(realVal.RealValue);
			}

			return realVal;
		}
	}
}
