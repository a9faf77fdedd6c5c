namespace PRIRORA.AssignerLib.FunctionViewer {
    using NetworkTypes;
    using System;

    /// <summary>
    /// Implements AssignerControl to display the value of its function
    /// and provides a ValueChanged event that is raised whenever the
    /// value of the function changes.
    /// </summary>
    public class FunctionViewerControl : AssignerControl {
        protected static readonly
                    Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("SettingControl");

        private OutputValidity m_OutputValidity;  // Output validity state (set in Prepare())

        protected ValueEventArgs m_lastValue;    // Last displayed value.

        private readonly ValueEventArgs m_defaultValue;  // Default output value

        /// <summary>
        /// Function identifier corresponding to this measurement control.
        /// </summary>
        protected readonly NetworkFunctionId m_functionId;

        /// <summary>
        /// Locking object for thread-safety
        /// </summary> 
        protected readonly object m_dataLock = new object();

        /// <summary>
        /// Creates the control and assigns it to the given function. If
        /// the function is remote, the current network settings are used
        /// to connect to the appropriate server, and if deferred assignment
        /// is enabled in the network settings, the assignment will be
        /// deferred until the corresponding server endpoint becomes available.
        /// </summary>
        /// <param name="assignerFunctionId">
        /// Function to assign this control to.
        /// </param>
        /// <param name="defaultValue">
        /// Default value to be displayed by the control prior to receiving a
        /// valid display call from the function. If null, an empty value will
        /// be displayed.
        /// </param>
        public FunctionViewerControl(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue = null)
            : base(assignerFunctionId.Name + "Control", assignerFunctionId.Regularity, assignerFunctionId.Regular, assignerFunctionId.Index) {
            m_functionId = assignerFunctionId;
            m_defaultValue = defaultValue;
            // The assignment is made last, after the fields are set, so a Prepare or Display
            // arriving during AssignById already sees the default value.
            Assigner.TheAssigner.AssignById(this, assignerFunctionId, assignerFunctionId.Location);
        }

        public event EventHandler ValueChanged;

        protected void OnValueChanged(EventArgs e) {
            ValueChanged?.Invoke(this, e);
        }

        #region Overrides

        public override void Prepare(PrepareEventArgs e) {
            bool generateValueChanged = false;

            lock (m_dataLock) {
                m_OutputValidity = e.OutputValid;

                // Leaving the valid state drops the stored value, so Value falls back to the
                // default; a prepare that stays valid raises no event.
                if (m_OutputValidity != OutputValidity.OutputValid) {
                    // New state is not valid, so discard any previous stored value.
                    m_lastValue = null;
                    generateValueChanged = true;
                }
            }
            if (generateValueChanged) {
                // Handlers run outside the lock so they can read Value without deadlocking.
                RaiseValueChanged();
            }
        }

        public override void Display(ValueEventArgs e) {
            lock (m_dataLock) {
                // Displays are ignored until a Prepare with valid output arrives; before any
                // prepare, the field holds its default enum value.
                if (m_OutputValidity != OutputValidity.OutputValid) {
                    return;
                }

                m_lastValue = e;
            }
            RaiseValueChanged();
        }

        private void RaiseValueChanged() {
            FunctionValueChanged();
            OnValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A handler can be registered to update the derived controls
        /// appearance when the function value changes. The hander is
        /// called outside the lock.
        /// </summary>
        protected virtual void FunctionValueChanged() { }

        #endregion Overrides

        #region Accessors

        public ValueEventArgs Value {
            get {
                // This is read without the lock; it is a single reference read, so the caller gets
                // either the old value or the new one.
                return m_lastValue ?? m_defaultValue;
            }
        }

        #endregion Accessors
    }
}
