using PRIRORA.Severity;
using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// A generic assigner function whose value is a regularity and a regular
	/// taken from the linked raw input value.
	/// </summary>
	public class RegularityRegularGenericAssignerFunction : GenericAssignerFunction
	{
		private static readonly SeverityTraceSource rootPath = new SeverityTraceSource("RegularityRegularGenericAssignerFunction");

		/// <summary>
		/// name is the name and description to use
		/// legends are the displayed values for where the generic function differs because of any parameter
		/// </summary>
		public RegularityRegularGenericAssignerFunction(FunctionId functionId, string[] legends, RegularityRegularGenericFunction genFunc, DisplayAs displayAs = DisplayAs.Regular)
			: base(functionId, displayAs, legends, genFunc)
		{ }

		//a constructor that builds the function ID from its parts
		public RegularityRegularGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends,
			RegularityRegularGenericFunction genFunc, DisplayAs displayAs = DisplayAs.Regular)
			: this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs)
		{ }

		/// <summary>
		/// AssignerAction allows us to convert linkedRawInputVal into the value we want to execute
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// Non-matching input throws rather than setting ignoreAction.
			ignoreAction = false;

			//linkedRawInputVal will be a regularity and a regular
			if (!(linkedRawInputVal is RegularityRegularValueEventArgs))
			{
				// The stack trace is logged too, as the exception alone does not show which caller
				// sent the wrong type.
				rootPath.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an RegularityRegularValueEventArgs, it is {0}", linkedRawInputVal.GetType());
				rootPath.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
				throw new ArgumentOutOfRangeException("linkedRawInputVal", "not a RegularityRegularValueEventArgs");
			}

			AssignerRegularity reg = ((RegularityRegularValueEventArgs)linkedRawInputVal).Regularity;
			int regur = ((RegularityRegularValueEventArgs)linkedRawInputVal).Regular;

			//we don't carry any client data - just a regularity and a regur
			return new RegularityRegularValueEventArgs(reg, regur);
		}

		/// <summary>
		/// CollatePrepareData is where we can get in the driving seat over what we want to 
		/// use for our PrepareData
		/// </summary>
		protected override void CollatePrepareData()
		{
			// Prepare data is created here when empty, so the base sees regularity data already in
			// place.
			if (PrepareData == null)
			{
				PrepareData = new RegularityRegularPrepareEventArgs();
			}

			RegularityRegularPrepareEventArgs prep = PrepareData as RegularityRegularPrepareEventArgs;
			// The constructor takes only a RegularityRegularGenericFunction, so this cast does not
			// yield null for objects it builds.
			RegularityRegularGenericFunction regularityRegularFunc = GenericFunction as RegularityRegularGenericFunction;

			//set the valid inputs to the function
			prep.ValidRegularities = regularityRegularFunc.RegisterNetwork;

			// The base runs last, after the valid regularities are set.
			base.CollatePrepareData();
		}
	}
}
