/*
 * Forwards a FunctionId value from a linked input as this assigner's new value, for a function
 * shown as a non-numeric button. Any input of a different type is logged and rejected.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib{
public class FunctionIdGenericAssignerFunction : GenericAssignerFunction {
	public FunctionIdGenericAssignerFunction(FunctionId functionId, String[] legends, FunctionIdGenericFunction genFunc) : base(functionId, DisplayAs.Button, legends, genFunc, DisplayUnits.NonNumeric) {
	}

	public FunctionIdGenericAssignerFunction(String name, AssignerRegularity regularity, int regular, int index, String[] legends, FunctionIdGenericFunction genFunc) : this(new FunctionId(name, regularity, regular, index), legends, genFunc) {
	}

	private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("FunctionIdGenericAssignerFunction");

	public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
		ignoreAction = false;
		FunctionIdValueEventArgs functionIdRawInputVal;
		// Only FunctionIdValueEventArgs is accepted. Other types are logged under NoWindow and
		// raise ArgumentOutOfRangeException.
		if ((functionIdRawInputVal = linkedRawInputVal as FunctionIdValueEventArgs) == null) {
			s_traceSource.TraceEvent(TraceEventType.Error, (int) WindowHandle.NoWindow, "linkedRawInputVal is not an FunctionIdValueEventArgs, it is {0}", linkedRawInputVal.GetType());
			throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not a FunctionIdValueEventArgs");
		}

		// The input object itself is returned, not a copy, unlike the enum and hash-set assigners,
		// which build new instances.
		return functionIdRawInputVal;
	}
}
}
