/*
 * Defines a function that passes incoming values on to subscribers as a typed event. Input of type
 * GenericValueEventArgs has its Value cast to Context and raised through managerInitialized. Any
 * other input is ignored.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils.ClassExtensions;

namespace Assigner {
    internal class PcitureDesigner<Context> : AssignerFunction {
        public PcitureDesigner(string name,
            int functionId,
            AssignerRegularity regularity,
            int regular)
            : base(name, regularity, functionId, regular,
				DisplayAs.Value, default, InputValidity.Control, OutputValidity.Control,
				DisplayUnits.value) { }

        public event Action<Context> managerInitialized;

        protected internal override void Input(ValueEventArgs e) {
            if (e is GenericValueEventArgs genericEvent) {
                // The cast throws InvalidCastException if Value is not a Context, and the
                // null-conditional invoke skips the call when nothing is subscribed.
                managerInitialized?.Invoke((Context)genericEvent.Value);
            }
        }
    }
}
