using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Intended for use by a source database agent, SendOnly control that doesn't display logod data.
    /// </summary>
    public class SendOnlyAssignerControl : AssignerControl
    {
        /// <summary>
        /// Ignores values and records only whether the input is valid.
        /// </summary>
        public SendOnlyAssignerControl(ControlId controlId) : base(controlId) { }
        public SendOnlyAssignerControl(string name, AssignerRegularity regularity, int regular, int index) : this(new ControlId(name, regularity, regular, index)) { }

        /// <summary>
        /// Display does nothing, just and interface method inherited from AssignableControl.
        /// </summary>
        public override void Display(ValueEventArgs e) { }

        public bool InputValid { get; private set; }

        /// <summary>Stores if the Input is valid.</summary>
        public override void Prepare(PrepareEventArgs e)
        {
            // Anything other than ValueValid counts as invalid. Until the first Prepare this is
            // false.
            InputValid = e.InputValid == InputValidity.InputValid;
        }
    }
}
