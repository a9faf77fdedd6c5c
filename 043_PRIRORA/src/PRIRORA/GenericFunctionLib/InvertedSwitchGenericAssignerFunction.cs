/*
 * Makes a switch act with reversed polarity. The LED states are swapped, incoming InvertedOn and
 * InvertedOff values are mapped to plain Off and On, and the remaining switch logic is left to
 * SwitchGenericAssignerFunction.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GenericFunctionLib{
public class InvertedSwitchGenericAssignerFunction : SwitchGenericAssignerFunction {
	public InvertedSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc) : base(functionId, legends, genFunc) {
		// The default LED values are passed in the reverse of their names, so the LED shows the
		// opposite state to the plain switch.
		this.SetLedStates(s_defaultOffLedValue, s_defaultOnLedValue);
	}

	public InvertedSwitchGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, GenericFunction genFunc) : this(new FunctionId(name, regularity, regular, index), legends, genFunc) {

	}

	/// <summary>
	/// Input of any other kind, including non-switch values, goes to the base unchanged.
	/// </summary>
	public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction) {
		ValueEventArgs newRawInputVal = linkedRawInputVal;
		SwitchValueEventArgs switchEventArgs = linkedRawInputVal as SwitchValueEventArgs;

		if (switchEventArgs != null) {
			// Example: InvertedOn becomes SwitchValueEventArgs.Off before the base switch logic
			// sees it.
			if (switchEventArgs.SwitchValue == SwitchEventType.InvertedOn) {
				newRawInputVal = SwitchValueEventArgs.Off;
			} else if (switchEventArgs.SwitchValue == SwitchEventType.InvertedOff) {
				newRawInputVal = SwitchValueEventArgs.On;
			}
		}

		ValueEventArgs nextDisplayVal = base.AssignerAction(currentDisplayValue, currentUngroupedValue, newRawInputVal, out ignoreAction);
		return nextDisplayVal;
	}

	protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue) {
		ValueEventArgs retValues;
		SwitchValueEventArgs rawSwitchInputValue;
		// Raw inputs equal to the plain On or Off instances bypass the base mapping and are
		// returned as they are.
		if ((rawSwitchInputValue = rawInputValue as SwitchValueEventArgs) != null && (rawSwitchInputValue == SwitchValueEventArgs.On || rawSwitchInputValue == SwitchValueEventArgs.Off)) {
			retValues = rawSwitchInputValue == SwitchValueEventArgs.On ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
		} else {
			retValues = base.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
			SwitchValueEventArgs switchEventArgs = retValues as SwitchValueEventArgs;
			// The base class may return inverted values. They are mapped back here (InvertedOff to
			// On, InvertedOn to Off), so callers of this class only receive plain On or Off for
			// those cases.
			if (switchEventArgs != null) {
				if (switchEventArgs.SwitchValue == SwitchEventType.InvertedOff) {
					retValues = SwitchValueEventArgs.On;
				} else if (switchEventArgs.SwitchValue == SwitchEventType.InvertedOn) {
					retValues = SwitchValueEventArgs.Off;
				}
			}
		}

		return retValues;
	}
}
}
