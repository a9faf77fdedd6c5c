using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Intended for use by a filter which provides intermediate processing.  This is a key component in preset length display dividers.
    /// </summary>
    public class DisplayIfValidEventAssignerControl : EventAssignerControl
    {
        public DisplayIfValidEventAssignerControl(ControlId controlId) : base(controlId) { }
        public DisplayIfValidEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index) : this(new ControlId(name, regularity, regular, index)) { }

        /// <summary>
        /// DisplayChanged Event that only sends display information when the preparation is valid.
        /// </summary>
        public event EventHandler<ValueEventArgs> DisplayIfValidChanged;

        /// <summary>
        /// False until the first Prepare, so no value is forwarded before one.
        /// </summary>
        private bool outputValid;

        /// <summary>
        /// When the output is not valid, subscribers are sent a null args value to clear the
        /// display; later Display calls are held back until a valid Prepare arrives.
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            outputValid = e.OutputValid == OutputValidity.OutputValid;
            if (!outputValid)
                DisplayIfValidChanged?.Invoke(this, null);
        }
        public override void Display(ValueEventArgs e)
        {
            base.Display(e);
            if (outputValid)
                DisplayIfValidChanged?.Invoke(this, e);
        }

    }
}
