using System;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    public class EventAssignerControl : AssignerControl
    {

        public EventAssignerControl(ControlId controlId) : base(controlId) { }

        public EventAssignerControl(string name, AssignerRegularity regularity, int regular, int index) : this(new ControlId(name, regularity, regular, index)) { }

        /// <summary>
        /// <c>DisplayChanged</c> Event that sends new display information.
        /// </summary>
        public event EventHandler<ValueEventArgs> DisplayChanged;

        /// <summary>
        /// Sends new display information.
        /// New Event even when Output is invalid.
        /// </summary>
        public override void Display(ValueEventArgs e)
        {
            DisplayChanged?.Invoke(this, e);
        }

        /// <summary>
        /// <c>PrepareChanged</c> Event that sends control requirements.
        /// </summary>
        public event EventHandler<PrepareEventArgs> PrepareChanged;

        /// <summary>
        /// Sends a preparation event.
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            PrepareChanged?.Invoke(this, e);
        }

        /// <summary>
        /// <c>ProcessDisconnectChanged</c> Event that forces decay when a control is disconnected from a function.
        /// </summary>
        public event EventHandler ProcessDisconnectChanged;
        /// <summary>
        /// Raised both when a function is detached and through NotifyDisconnection.
        /// </summary>
        protected override void ProcessDisconnection()
        {
            ProcessDisconnectChanged?.Invoke(this, EventArgs.Empty);
        }

    }
}
