using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// A generic assigner function that passes back its input value
	/// taking the DisplayAs value that the application tell us
	/// ignoring the default value that the generic function passes to us
	/// </summary>
	public class NoGenericAssignerFunction : GenericAssignerFunction
	{
		/// <summary>
		/// Constructor 
		/// </summary>
		public NoGenericAssignerFunction(FunctionId functionId, GenericFunction genFunc)
			: base(functionId, DisplayAs.DoNotCare, new[] { "NoFn" }, genFunc)
		{
			//we accept whatever input value we are given and output whatever execution function wants
			SetInputValidity(InputValidity.Unknown, true);
			// Both validities are Unknown so any input type is accepted and any output type passed
			// on.
			SetOutputValidity(OutputValidity.Unknown, true);
		}

		public NoGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, GenericFunction genFunc)
			: this(new FunctionId(name, regularity, regular, index), genFunc)
		{ }

		/// <summary>
		/// return currentUngroupedValue because we're a no func
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
		{
			// The action is always ignored and the stored ungrouped value is returned as it is, so
			// input never changes this function's value.
			ignoreAction = true;
			return currentUngroupedValue;
		}
	}
}
