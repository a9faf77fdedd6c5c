/*
 * Passes an enum value from a linked input through as this assigner's new value and gives the
 * prepare data the set of valid enum entries. AssignerAction accepts only EnumValueEventArgs of
 * the same TEnum. CollatePrepareData fills in the enum-specific prepare data before the base class
 * collates the rest.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib{
public class EnumGenericAssignerFunction<TEnum> : GenericAssignerFunction where TEnum : struct {
	public EnumGenericAssignerFunction(FunctionId functionId, String[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.DisplayAsEnum) : base(functionId, displayAs, legends, genFunc, DisplayUnits.DisplayUnitsUnknown) {
	}

	public EnumGenericAssignerFunction(String name, AssignerRegularity regularity, int regular, int index, String[] legends, EnumGenericFunction<TEnum> genFunc, DisplayAs displayAs = DisplayAs.DisplayAsEnum) : this(new FunctionId(name, regularity, regular, index), legends, genFunc, displayAs) {
	}

	public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
		ignoreAction = false;
		EnumValueEventArgs<TEnum> enumRawInputVal;
		// Any other argument type is a wiring error. The actual type, TEnum and the stack trace
		// are logged before the throw, so the log shows where the mismatched value came from.
		if ((enumRawInputVal = linkedRawInputVal as EnumValueEventArgs<TEnum>) == null) {
			EnumGenericAssignerFunctionTrace.traceSource.TraceEvent(TraceEventType.Error, 0, "linkedRawInputVal is not an EnumValueEventArgs, it is {0}, TEnum is {1}", linkedRawInputVal.GetType(), typeof(TEnum));
			EnumGenericAssignerFunctionTrace.traceSource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
			throw new ArgumentOutOfRangeException(nameof(linkedRawInputVal), "not an EnumValueEventArgs");
		}

		// A new EnumValueEventArgs is built rather than returning the input object, so the result
		// is a separate instance that carries only the enum value.
		return new EnumValueEventArgs<TEnum>(enumRawInputVal.EnumValue);
	}

	protected override void CollatePrepareData() {
		// Prepare data is created on the first call and reused on later calls.
		if (this.PrepareData == null) {
			this.PrepareData = new EnumPrepareEventArgs<TEnum>();
		}

		EnumPrepareEventArgs<TEnum> enumPrepareData = this.PrepareData as EnumPrepareEventArgs<TEnum>;
		EnumGenericFunction<TEnum> genFunc = this.GenericFunction as EnumGenericFunction<TEnum>;
		// The valid entries are read from the generic function on every collation, so the prepare
		// data follows whatever the function currently reports.
		enumPrepareData.ValidEnumEntries = genFunc.ValidEntries;
		base.CollatePrepareData();
	}
}
}
