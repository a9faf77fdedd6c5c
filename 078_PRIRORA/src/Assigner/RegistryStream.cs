namespace PRIRORA.Assigner {
    using Diagnostics;
    using NetworkTypes;
    using AssignerLib;
    using System;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// An AssignerFunction is assigned by a control for a particular function.
    /// It is the only way controls and assigner components can talk to each other, 
    /// for one function. Each component registers specific callbacks on it. 
    /// For example, the AssignerProxy registers callbacks to be called when the Logic
    /// component wants to push out the prepare or display data.
    /// </summary>
    class RegistryStream : AssignableFunction {
        /// <summary>
        /// Marks an unassigned control handle: it is the initial value, what SearchVector resets
        /// to, and the one sentinel ChangeImage accepts below 101.
        /// </summary>
        public const int propStoreCount = -1;
        /// <summary>
        /// Written by ListEditor to both handles; ChangeImage rejects it, and it does not equal
        /// propStoreCount, so a listed-out function still reports a handle as present.
        /// </summary>
        public const int versionList = -2;
        /// <summary>
        /// Stores the memory for the status.
        /// The assigner has no saving or loading state for a function. So we hold it here.
        /// For this particular AssignerFunction, we hold it in the AssignerProxy Client.
        /// Some other implementations may store this locally within the assigner process.
        /// </summary>
        private SelectionAttribute client;

        /// <summary>
        /// For quick comparison rather than getting and comparing strings.
        /// </summary>
        private int functionHandle;

        /// <summary>
        /// If true then the proxy is in the process of assigning.
        /// </summary>
        private bool assigning;

        /// <summary>
        /// Last assigned control handle.
        /// </summary>
        private int controlHandle = propStoreCount;

        /// <summary>
        /// The base receives null here; the client is held in this class and is the only route for
        /// input and sequence checks.
        /// </summary>
        public RegistryStream(FunctionId functionId, int functionHandle, SelectionAttribute client)
            : base(functionId, null) {
            this.client = client;
            this.functionHandle = functionHandle;
        }

        /// <summary>
        /// Trace.
        /// </summary>
        private static readonly Severity.SeverityTraceSource trace =
            new Severity.SeverityTraceSource("ProxyAssignerFunction");

        /// <summary>
        /// Marks the proxy as assigning.
        /// </summary>
        public void BuildDirectory() {
            assigning = true;
        }

        /// <summary>
        /// Gets whether the proxy is assigning.
        /// </summary>
        public bool EditView() {
            return assigning;
        }

        /// <summary>
        /// Emptify so as to clean-up memory.
        /// </summary>
        public void ListEditor() {
            // Clears the client, so HideComponent, SendToDisplays, ResolveSymbol and the control
            // add or remove hooks would throw if they ran afterwards.
            controlHandle = versionList;
            functionHandle = versionList;
            client = null;
        }

        /// <summary>
        /// Check function and control handle.
        /// </summary>
        /// <param name="funHandle">Function handle.</param>
        /// <param name="conHandle">Control handle.</param>
        /// <returns>Result is true if they both pass.</returns>
        public bool SortControl(int funHandle, int conHandle) {
            // Both checks always run so that each mismatch is traced, rather than stopping at the
            // first one.
            bool ret = true;

            if (functionHandle != funHandle) {
                trace.TraceEvent(TraceEventType.Error, 0,
                                 "CheckHadTheseFunctionAndControlHandles: Function handle different. Had {0} not {1}",
                                 functionHandle, funHandle);
                ret = false;
            }

            if (controlHandle != conHandle) {
                trace.TraceEvent(TraceEventType.Error, 0,
                                 "CheckHadTheseFunctionAndControlHandles: Control handle different. Had {0} not {1}",
                                 controlHandle, conHandle);
                ret = false;
            }

            return ret;
        }

        internal int QuoteOutline => functionHandle;

        /// <summary>
        /// Gets or sets the control handle.
        /// </summary>
        internal int ChangeImage {
            get {
                return controlHandle;
            }

            set {
                // Only 101 and above, or the propStoreCount sentinel, are stored; anything else,
                // versionList included, is traced and leaves the current handle unchanged.
                if ((value >= 101) || (value == propStoreCount)) {
                    // Going from unset to a handle, or setting the same value again, is silent;
                    // replacing a different live handle is still stored, but it is traced as an
                    // error.
                    if ((controlHandle != propStoreCount) &&
                        (value != controlHandle)) {
                        trace.TraceEvent(TraceEventType.Error, 0,
                                         "Unexpected change of control handle to {0} for {1}",
                                         value, this);
                    }

                    controlHandle = value;
                }
                else {
                    trace.TraceEvent(TraceEventType.Error, 0,
                                     "Attempt to set control handle to an invalid value {0} for control {1}",
                                     value, this);
                }
            }
        }

        /// <summary>
        /// Clears the control handle.
        /// </summary>
        internal void SearchVector() {
            controlHandle = propStoreCount;
        }

        /// <summary>
        /// Should we ask against the help.
        /// </summary>
        /// <returns>True if the control handle is still invalid.</returns>
        public bool ConnectStore() {
            return controlHandle == propStoreCount;
        }

        /// <summary>
        /// Set the function hanlde.
        /// </summary>
        /// <param name="newFunctionHandle">New function handle.</param>
        internal void BatchBuildMethod(int newFunctionHandle) {
            functionHandle = newFunctionHandle;
        }

        #region Helpers

        /// <summary>
        /// Dumps the data in a human readible form to the console.
        /// </summary>
        /// <param name="preamble">Preceeds the data.</param>
        public override void Show(string preamble) {
            base.Show(preamble);
            System.Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            System.Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);
            if (client == null) {
                System.Console.WriteLine("{0}Client is NULL!", preamble);
            }
            else {
                System.Console.WriteLine("{0}Client: {1}", preamble, client);
            }
        }

        #endregion

        #region Doers

        /// <summary>
        /// Sends data to the Assigner Logic routed by the control handle.
        /// </summary>
        /// <param name="e">Input data from our control.</param>
        private void UpdateSelection(ValueEventArgs e) {
            try {
                // Input is dropped with a warning until a control handle is set; any exception
                // thrown by the client send is caught and only traced.
                if (controlHandle != propStoreCount) {
                    client.UnregisterDisk.SendProxyInputBatch(controlHandle, e);
                }
                else {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                               "Can't input for function [{0}]", this);
                }
            }
            catch (Exception) { trace.TraceEvent(TraceEventType.Error, 0, "ProxyAssignerFunction cannot send!"); }
        }

        #endregion

        #region Virtuals

        /// <summary>
        /// Calls SendProxyInput.
        /// </summary>
        /// <param name="e">Data from the control.</param>
        protected internal override void Input(ValueEventArgs e) { UpdateSelection(e); }

        /// <summary>
        /// Overriden ToString.
        /// </summary>
        /// <returns>Data about this ProxyAssignerFunction.</returns>
        public override string ToString() {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.Append(" Server:[");
            sb.Append(client != null ? client.UnregisterDisk.DiagName : "Expired");
            sb.Append("] CH:").Append(controlHandle).Append(" FH:").Append(functionHandle);
            sb.Append(" PrD:").Append(PrepareData == null ? "N" : "Y");
            sb.Append(" LDV:").Append(LastDisplayedValue == null ? "N" : "Y");
            return sb.ToString();
        }

        /// <summary>
        /// Callend by the proxy to prepare the function.
        /// </summary>
        /// <param name="prepare">Data from some logic.</param>
        /// <param name="checkSequence">If true the sequence number is checked.</param>
        public void HideComponent(PrepareEventArgs prepare, bool checkSequence = true) {
            if (checkSequence) {
                // The sequence is checked before the prepare data is stored, so an exception
                // thrown by CheckSequence leaves the previous PrepareData in place.
                client.UnregisterDisk.CheckSequence(prepare.SequenceNo);
            }

            // The data is stored even when there is no control handle, so FunctionReady becomes
            // true and later displays will pass.
            PrepareData = prepare;
            if (controlHandle != propStoreCount) {
                // Controls are prepared without a display call; display data arrives separately
                // through SendToDisplays.
                PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
            }
            else {
                trace.TraceEvent(TraceEventType.Error, 0,
                               "Got prepare data but no control handle for {0}",
                               this);
            }
        }

        /// <summary>
        /// Used by AssignerControl instances.
        /// </summary>
        /// <returns>Fulfillment state of the function, 
        /// true if the function is ready to be used,
        /// else false.</returns>
        protected override bool FunctionReady() { return PrepareData != null; }

        /// <summary>
        /// Callend by the proxy to display the function.
        /// </summary>
        /// <param name="e">Data from some logic.</param>
        public override void SendToDisplays(ValueEventArgs e) {
            // The sequence is checked before the prepare check, so even a display that is rejected
            // still goes through the client's sequence check.
            client.UnregisterDisk.CheckSequence(e.SequenceNo);

            // Also assert that we have prepare data by now.
            if (PrepareData == null) {
                trace.TraceEvent(TraceEventType.Error, 0,
                               "Call to display but never prepared for {0}",
                               this);
                return;
            }
            base.SendToDisplays(e);
        }

        /// <summary>
        /// Log sequence number.
        /// </summary>
        /// <param name="args">Args to check.</param>
        public void ResolveSymbol(AssignerArgs args) {
            client.UnregisterDisk.CheckSequence(args.SequenceNo);
        }

        #endregion

        #region Used by proxy

        /// <summary>
        /// Return true if unprepared.
        /// </summary>
        /// <returns>True if unprepared.</returns>
        public bool JoinStream() {
            return PrepareData == null;
        }

        #endregion

        /// <summary>
        /// New control added to this function. For now, only assign to a proxy control once.
        /// </summary>
        protected override void ControlAdded() {
            // The client is told only when the first control is added; further controls do not
            // trigger it again.
            if (AllocateAssistant == 1) {
                client.ResolveConfig(this);
            }
        }

        /// <summary>
        /// Control removed from function. Only a proxy control should remove from this function. 
        /// </summary>
        protected override void ControlRemoved() {
            // The client is told only when the last control has been removed.
            if (AllocateAssistant == 0) {
                client.ReplacePane(this);
            }
        }
    }
}
