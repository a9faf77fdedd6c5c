/*
 * Defines a session-scoped function with no function id, shown as an invisible boolean button,
 * that ignores its input.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace Assigner {
    internal class ReferenceManager : AssignerFunction {
        internal ReferenceManager() : base(CommonFunctionIds.NoFunctionId, DisplayAs.BooleanButtonInvisible, default,
            InputValidity.Session, OutputValidity.Session, DisplayUnits.value) { }

        protected internal override void Input(ValueEventArgs e) { }

        protected override void CollatePrepareData() {
            base.CollatePrepareData();
            // This runs after the base call so that ResetTouch works on the PrepareData the base
            // has just collated.
            ResetTouch(PrepareData);
        }
    }
}
