/*
 * A momentary switch function that is fixed to a trigger assigner function, no storage and no
 * grouping. Subclasses supply only the action in TriggerInput.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {
    /// <summary>
    /// A TriggerSwitchGenericFunction has a GenericStorage of NoGenericStorage and
    /// a GenericGrouping of NoGenericGrouping. These values cannot be changed.
    /// These switches replicate the ones in SCS.
    /// </summary>
    public abstract class TriggerSwitchGenericFunction : GenericFunction {
        /// <summary>
        /// Starts unset and wires the assigner function with the given LED states for pressed and
        /// released.
        /// </summary>
        protected TriggerSwitchGenericFunction(FunctionId functionId, string[] legends,
                                               LedStatus pressedLedStatus = LedStatus.Flashing,
                                               LedStatus releasedLedStatus = LedStatus.Off)
        : base(SwitchValueEventArgs.NotSet) {
            SetFunctions(new TriggerSwitchGenericAssignerFunction(functionId, legends, this, pressedLedStatus, releasedLedStatus),
                         new NoGenericStorage(this), new NoGenericGrouping(this));
        }

		/// <summary>
		/// Builds the FunctionId from its parts and calls the other constructor.
		/// </summary>
		protected TriggerSwitchGenericFunction(string name, AssignerRegularity regularity,
			int regular, int index, string[] legends,
			LedStatus pressedLedStatus = LedStatus.Flashing, LedStatus releasedLedStatus = LedStatus.Off)
			: this(new FunctionId(name, regularity, regular, index),
			legends, pressedLedStatus, releasedLedStatus) {}

		/// <summary>
		/// Returns null if the assigner function is of another type.
		/// </summary>
		public TriggerSwitchGenericAssignerFunction? TriggerSwitchGenericAssignerFunction {
            get { return GenericAssignerFunction as TriggerSwitchGenericAssignerFunction; }
        }

        protected internal abstract void TriggerInput();

        /// <summary>
        /// Sealed and empty, so no subclass can add hardware output.
        /// </summary>
        protected sealed override void UpdateHardware() {
        }
    }
}
