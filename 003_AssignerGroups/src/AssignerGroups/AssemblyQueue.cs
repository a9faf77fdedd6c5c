using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups
{
    /// <summary>
    /// Control that swaps a function group depending on its LED state.
    /// </summary>
    internal class AssemblyQueue : AssignerControl
    {
        /// <summary> Last LED state applied by <see cref="ApplyLedState"/>. </summary>
        private bool? lastLedState;
        /// <summary>
        /// Represent a map object of type <see cref="FunctionGroupSwapper"/>
        /// </summary>
        private readonly FunctionGroupSwapper functionGroupSwapper;
        /// <summary>
        /// Represent a map object of type <see cref="LedDrivenGroupSwapper"/>
        /// </summary>
        private readonly LedDrivenGroupSwapper ledDrivenGroupSwapper;
        /// <summary>
        /// Represent a map object of type <see cref="PrepareEventArgs"/>
        /// </summary>
        private PrepareEventArgs prepareArgs;
        /// <summary>
        /// Create an instance of type <see cref="AssemblyQueue"/>.
        /// </summary>
        public AssemblyQueue(string logLabel, AssignerRegularity onSaveUpdateCallback, int verificationTimeMs,
            int offTime, LedDrivenGroupSwapper rootFilter)
            : base(logLabel, onSaveUpdateCallback, verificationTimeMs, offTime) {
            functionGroupSwapper = new FunctionGroupSwapper();
            ledDrivenGroupSwapper = rootFilter;
        }

        /// <summary>
        /// Represent a get and set policy to the property <see cref="UncheckPage"/>.
        /// </summary>
        public bool UncheckPage {
            get {
                // False until an LED state has been applied, then the last applied state.
                bool? en = lastLedState;
                if (!(en.HasValue)) {
                    return false;
                }
                return en.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Represent a get policy to the property <see cref="FunctionGroupSwapper"/>.
        /// </summary>
        public FunctionGroupSwapper FunctionGroupSwapper
        {
            get => functionGroupSwapper;
        }

        /// <summary> See <see cref="AssignerControl.Display"/>. </summary>
        public override void Display(ValueEventArgs obj) {
            // Read into a local once so a concurrent Prepare cannot change the reference between
            // the null check and the validity check.
            PrepareEventArgs inst = prepareArgs;
            // LED updates count only after a valid Prepare; other value types are ignored.
            if (inst != default && inst.OutputValid == OutputValidity.Valid && obj is LedValueEventArgs en) {
                ApplyLedState(en.LedStatus == LedStatus.LedOn);
            }
        }

        /// <summary> See <see cref="AssignerControl.Prepare"/>. </summary>
        public override void Prepare(PrepareEventArgs args) {
            prepareArgs = args;
            // Invalid output is treated as LED off, which switches the group off.
            if (prepareArgs.OutputValid != OutputValidity.Valid) {
                ApplyLedState(false);
            }
        }
        private void ApplyLedState(bool ledOn) {
            // Acts only on a change, so repeated identical LED reports do not swap or switch off
            // again; the first report always acts.
            if (lastLedState.HasValue == false || lastLedState.Value != ledOn) {
                // Stored before acting, so a failed swap or switch-off is not retried for the same
                // state.
                lastLedState = ledOn;
                if (ledOn) {
                    FunctionGroupSwapper.Swap();
                }
                else {
                    SwitchOff();
                }
            }
        }
        private void SwitchOff() {
            ledDrivenGroupSwapper.HandleLedSwitchOff();
        }
    }
}
