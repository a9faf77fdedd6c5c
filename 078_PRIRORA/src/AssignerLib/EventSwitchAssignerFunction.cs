/*
 * Hands each input value to a caller-supplied callback together with the function itself, showing
 * as an LED that starts at the given status or Off.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventSwitchAssignerFunction : AssignerFunction
    {
        private readonly Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction;

        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            LedStatus status, Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
            : base(name, regularity, regular, index, DisplayAs.Led, status.ToLedValueEventArgs(), InputValidity.Valid,
                OutputValidity.Valid)
        {
            this.inputAction = inputAction;
        }

        public EventSwitchAssignerFunction(string name, AssignerRegularity regularity, int regular, int index,
            Action<EventSwitchAssignerFunction, SwitchValueEventArgs> inputAction)
            : this(name, regularity, regular, index, LedStatus.Off, inputAction)
        {
        }

        private Action<EventSwitchAssignerFunction, SwitchValueEventArgs> InputAction
        {
            get { return inputAction; }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // The as-cast yields null for non-switch values, so the callback must cope with a null
            // argument.
            InputAction(this, e as SwitchValueEventArgs);
        }
    }
}
