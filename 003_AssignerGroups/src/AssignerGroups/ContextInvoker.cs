/*
 * Turns LED values into group swaps. Prepare stores the latest preparation arguments and, when
 * their output is not valid, forces the off state. Display acts only after valid preparation
 * arguments exist and the value carries an LED status. Both paths go through RebuildIcon, which
 * keeps the last LED state and acts only when it changes: it swaps the function group when the LED
 * turns on and calls the LED-driven swapper when it turns off.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace AssignerGroups {
    internal class ContextInvoker : AssignerControl {

        /// <summary>
        /// Null until the first RebuildIcon call, so that first call always acts whatever it is
        /// given; DetachForm reads null as false.
        /// </summary>
        private bool? ledState;
        private readonly FunctionGroupSwapper functionGroupSwapper;
        private readonly LedDrivenGroupSwapper ledDrivenGroupSwapper;
        private PrepareEventArgs prepareArgs;

        public ContextInvoker(string name, AssignerRegularity regularity, int firstNumber, int secondNumber, LedDrivenGroupSwapper ledSwapper) : base(name, regularity, firstNumber, secondNumber) {
            functionGroupSwapper = new FunctionGroupSwapper();
            ledDrivenGroupSwapper = ledSwapper;
        }

        public bool DetachForm => ledState ?? false;

        public FunctionGroupSwapper FunctionGroupSwapper => functionGroupSwapper;

        public override void Display(ValueEventArgs args) {

            if (prepareArgs != null && prepareArgs.OutputValid == OutputValidity.Valid && args is LedValueEventArgs led) {
                RebuildIcon(led.LedStatus == LedStatus.On);
            }
        }

        public override void Prepare(PrepareEventArgs args) {
            prepareArgs = args;
            if (prepareArgs.OutputValid != OutputValidity.Valid) {
                RebuildIcon(false);
            }
        }

        private void RebuildIcon(bool ledOn) {
            if (!ledState.HasValue || ledState.Value != ledOn) {
                ledState = ledOn;

                if (ledOn) {
                    FunctionGroupSwapper.Swap();
                } else {
                    PrintPciture();
                }
            }
        }

        private void PrintPciture() {
            ledDrivenGroupSwapper.HandleLedSwitchOff();
        }
    }
}
