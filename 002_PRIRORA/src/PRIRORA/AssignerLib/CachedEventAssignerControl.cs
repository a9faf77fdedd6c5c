using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// Keeps the last display and prepare args so that late subscribers immediately receive the
    /// current state.
    /// </summary>
    public class CachedEventAssignerControl : EventAssignerControl
    {

        public CachedEventAssignerControl(ControlId controlId) : base(controlId) { }

        public CachedEventAssignerControl(string name, AssignerRegularity regularity, int regular, int index) : base(name, regularity, regular, index) { }

        /// <summary>
        /// Retains the last event args when Display is called.  It is public in order to handle race conditions.
        /// </summary>
        public ValueEventArgs LastDisplayEventArgs { get; private set; }

        /// <summary>
        /// Retains the last event args when Prepare is called.  It is public in order to handle race conditions.
        /// </summary>
        public PrepareEventArgs LastPrepareEventArgs { get; private set; }
        
        //----------------------------------------
        // Register for display and preparations.
        public void RegisterForPrepareEvent(System.EventHandler<PrepareEventArgs> callback)
        {
            // Replaying goes through Prepare, so every existing subscriber gets the cached args
            // again, not only the new callback.
            PrepareChanged += callback;
            if (null != LastPrepareEventArgs)
                Prepare(LastPrepareEventArgs);
        }
        public void RegisterForDisplayEvent(System.EventHandler<ValueEventArgs> callback)
        {
            DisplayChanged += callback;
            if (null != LastDisplayEventArgs)
                Display(LastDisplayEventArgs);
        }

        public override void Display(ValueEventArgs e)
        {
            base.Display(e);
            LastDisplayEventArgs = e;
        }

        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            LastPrepareEventArgs = e;
        }
    }
}
