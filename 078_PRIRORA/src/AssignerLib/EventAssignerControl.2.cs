using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Assigner control that forwards each overridden callback to a public event, so components
    /// subscribe instead of subclassing.
    /// </summary>
    public class EventAssignerControl : AssignerControl
    {
        // This event is used when your component changes state and the state
        // needs to be rendered in the home Assigner

        public EventAssignerControl(ControlId controlId)
            : base(controlId)
        {
        }

        public EventAssignerControl(string name, AssignerRegularity regularity, int regular, int index)
            : this(new ControlId(name, regularity, regular, index))
        { }

        public event EventHandler<ValueEventArgs> DisplayChanged;

        /// <summary>
        /// With no subscriber the display update is dropped silently.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            DisplayChanged?.Invoke(this, e);
        }

        // This event is used when your component is about to generate  an entirely
        // new set of data, big enough to require a different amount of rows or columns  from before
        public event EventHandler<PrepareEventArgs> PrepareChanged;

        public override void Prepare(PrepareEventArgs e)
        {
            PrepareChanged?.Invoke(this, e);
        }

        // This event is provided to support forced disconnection of clients

        public event EventHandler ProcessDisconnectChanged;

        /// <summary>
        /// Raised with empty args; handlers only learn that a forced disconnect happened, not why.
        /// </summary>
        protected override void ProcessDisconnection()
        {
            ProcessDisconnectChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
