/*
 * Forwards an integer hash-set value from a linked input as this assigner's new value, with
 * non-numeric display units. AssignerAction accepts only IntHashSetValueEventArgs; anything else
 * is logged with its stack trace and rejected with an exception.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib{
public class IntHashSetGenericAssignerFunction : GenericAssignerFunction {
	/// <summary>
	/// The display mode is given as a raw cast of the number 86, not as a named DisplayAs member.
	/// </summary>
	public IntHashSetGenericAssignerFunction(FunctionId functionId, String[] legends, IntHashSetGenericFunction genFunc) : base(functionId, (DisplayAs) 86, legends, genFunc, DisplayUnits.NonNumeric) {

	}

	public IntHashSetGenericAssignerFunction(String name, AssignerRegularity regularity, int regular, int index, String[] legends, IntHashSetGenericFunction genFunc) : this(new FunctionId(name, regularity, regular, index), legends, genFunc) {

	}

	private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("IntHashSetGenericAssignerFunction");

	public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
		ignoreAction = false;
		IntHashSetValueEventArgs intHashSetRawInputVal;
		// The wrong input type is logged together with a stack trace, so the calling link can be
		// found from the log.
		if ((intHashSetRawInputVal = linkedRawInputVal as IntHashSetValueEventArgs) == null) {
			s_traceSource.TraceEvent(TraceEventType.Error, (int) WindowHandle.NoWindow, "linkedRawInputVal is not an IntHashSetValueEventArgs, it is {0}", linkedRawInputVal.GetType());
			s_traceSource.TraceEvent(TraceEventType.Error, (int) WindowHandle.NoWindow, "StackTrace:\n{0}", Environment.StackTrace);
			throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an IntHashSetValueEventArgs");
		}

		// The result wraps the same IntHashSetValue in a new event object.
		return new IntHashSetValueEventArgs(intHashSetRawInputVal.IntHashSetValue);
	}
}
}
