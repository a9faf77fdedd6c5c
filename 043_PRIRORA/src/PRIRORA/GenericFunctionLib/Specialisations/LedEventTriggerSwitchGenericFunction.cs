using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib.Specialisations {
	/// <summary>
	/// An LedEventTriggerSwitchGenericFunction provides the same hardware capabilities as a <see cref="TriggerSwitchGenericFunction"/>, but allows to
	/// pass in an event for <see cref="TriggerInput"/> to call rather than overriding <see cref="TriggerInput"/>
	/// </summary>
	public class LedEventTriggerSwitchGenericFunction : TriggerSwitchGenericFunction {
		/// <summary>
		/// The event to invoke when <see cref="TriggerInput"/> is called
		/// </summary>
		private readonly Action _triggerAction;

		/// <summary>
		/// Constructs the function from the parts of its FunctionId.
		/// </summary>
		/// <param name="name">The cryptically short name for this function i.e 'PTROT'</param>
		/// <param name="regularity">The stripe ie FaderBank</param>
		/// <param name="regular">The stripe number i.e. 1 in FaderBank 1</param>
		/// <param name="index">The index within the stripe i.e. 1 in 'Fader 1 Off'</param>
		/// <param name="legends">The LCD legends</param>
		/// <param name="triggerAction">The function to call when triggered</param>
		/// <param name="pressedLedStatus">The LED status to set when pressed. The default is Flashing.</param>
		/// <param name="releasedLedStatus">This LED status to set when released. The default is Off.</param>
		public LedEventTriggerSwitchGenericFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, Action triggerAction,
													LedStatus pressedLedStatus = LedStatus.Flashing, LedStatus releasedLedStatus = LedStatus.Off)
			: this(new FunctionId(name, regularity, regular, index), legends, triggerAction, pressedLedStatus, releasedLedStatus) {
		}

		public LedEventTriggerSwitchGenericFunction(FunctionId functionId, string[] legends, Action triggerAction,
			LedStatus pressedLedStatus = LedStatus.Flashing, LedStatus releasedLedStatus = LedStatus.Off)
			: base(functionId, legends, pressedLedStatus, releasedLedStatus) {
			_triggerAction = triggerAction;
		}

		/// <summary>
		/// Sealed, so subclasses cannot change the trigger behaviour. Every trigger calls the
		/// supplied action, and a null action throws here rather than at construction.
		/// </summary>
		protected internal sealed override void TriggerInput() {
            _triggerAction.Invoke();
        }
    }
}
