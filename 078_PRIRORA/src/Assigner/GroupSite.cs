namespace PRIRORA.Assigner {
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkTypes;
    using System;
    using System.Linq;
    /// <summary>
    /// Control end point for the AssignerProxy.
    /// </summary>
    class GroupSite : AssignableControl {
        /// <summary>
        /// Sentinel written into both handles by ExitMenuItem to mark the site as emptied; it is
        /// negative, so it cannot collide with a handle that RegistryStream.ChangeImage accepts
        /// (101 or more).
        /// </summary>
        public const int caption = -2;
        /// <summary>
        /// Function handle.
        /// </summary>
        private int functionHandle;

        /// <summary>
        /// Control handle.
        /// </summary>
        private int controlHandle;

        /// <summary>
        /// Client from which the control is connected by.
        /// </summary>
        private VectorAttribute subscriber;

        /// <summary>
        /// Maintain the last display data from the call to display.
        /// </summary>
        private ValueEventArgs lastDisplay = null;

        /// <summary>
        /// Maintain the last prepare data from the call to prepare.
        /// </summary>
        private PrepareEventArgs lastPrepare = null;

        /// <summary>
        /// True if the last value sent was a press or prepress.
        /// </summary>
        private bool lastSendPressOrPrePress = false;

        /// <summary>
        /// True if the last value sent was a touch on.
        /// </summary>
        private bool touched = false;

        /// <summary>
        /// Both handles and the subscriber are fixed here and are only replaced by the sentinel
        /// values in ExitMenuItem; every proxy call made later routes through
        /// subscriber.UnregisterMenu.
        /// </summary>
        public GroupSite(string name, AssignerRegularity regularity, int regular, int index, int controlHandle, int functionHandle, VectorAttribute subscriber)
            : base(name, regularity, regular, index) {
            this.functionHandle = functionHandle;
            this.subscriber = subscriber;
            this.controlHandle = controlHandle;
        }

        /// <summary>
        /// Trace.
        /// </summary>
        private static readonly
               Severity.SeverityTraceSource trace = new Severity.SeverityTraceSource("ProxyAssignerControl");

        /// <summary>
        /// Gets the control handle.
        /// </summary>
        public int NavigateDevice {
            get {
                return controlHandle;
            }
        }

        /// <summary>
        /// Gets the function handle.
        /// </summary>
        public int SelectNode {
            get {
                return functionHandle;
            }
        }

        /// <summary>
        /// Emptify so as to clean-up memory.
        /// </summary>
        public void ExitMenuItem() {
            // After this the subscriber is null, so any later proxy call, Send on disconnection or
            // ProcessDisconnection would dereference null; call this only once the site is
            // finished with.
            functionHandle = caption;
            controlHandle = caption;
            subscriber = null;
            lastDisplay = null;
            lastPrepare = null;
        }

        /// <summary>
        /// Just sends to Display through proxy.
        /// </summary>
        /// <param name="e">Display data.</param>
        public override void Display(ValueEventArgs e) {
            if (ViewActivator) {
                // The argument is passed by ref, so what gets cached below is the instance the
                // proxy call leaves in e, not necessarily the one that came in.
                Assigner.TheAssigner.Service.BatchSpecificReturnProxyDisplay(subscriber.UnregisterMenu, functionHandle, ref e);
                lastDisplay = e;
            }
            else {
                // With no function assigned nothing is cached, so SearchCommand keeps reporting
                // that data is still outstanding.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                  "Display: No function assigned!");
            }
        }

        /// <summary>
        /// True if display or prepare data has not been returned yet.
        /// </summary>
        /// <returns></returns>
        internal bool SearchCommand() {
            // True until both a display and a prepare have been sent through the proxy at least
            // once; ExitMenuItem makes it true again by clearing both caches.
            return lastDisplay == null || lastPrepare == null;
        }

        /// <summary>
        /// Just sends to Display message through proxy.
        /// </summary>
        /// <param name="m">Message data.</param>
        public override void DisplayMessage(MsgEventArgs m) {
            if (ViewActivator) {
                // Unlike AllDisplayMessage, a message with no function assigned is dropped without
                // any trace.
                Assigner.TheAssigner.Service.BackgroundSpecificReturnProxyDisplayMessage(subscriber.UnregisterMenu, functionHandle, m);
            }
        }

        /// <summary>
        /// Just sends to Display message through proxy.
        /// </summary>
        /// <param name="m">Message data.</param>
        public override void AllDisplayMessage(MsgEventArgs m) {
            if (ViewActivator) {
                Assigner.TheAssigner.Service.BackgroundSpecificReturnProxyAllDisplayMessage(subscriber.UnregisterMenu, functionHandle, m);
            }
            else {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                  "AllDisplayMessage: No function assigned!");
            }
        }

        /// <summary>
        /// Just sends to Prepare through proxy.
        /// </summary>
        /// <param name="e">Prepare data.</param>
        public override void Prepare(PrepareEventArgs e) {
            if (ViewActivator) {
                // Prepare also carries the control handle, so the remote side can bind this
                // control to the function; e is passed by ref and cached as it comes back.
                Assigner.TheAssigner.Service.BatchSpecificReturnProxyPrepareAndControlHandle(subscriber.UnregisterMenu, functionHandle, controlHandle, ref e);
                lastPrepare = e;
            }
            else {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                  "Prepare: No function assigned!");
            }
        }

        /// <summary>
        /// Process a disconnection.
        /// </summary>
        protected override void ProcessDisconnection() {
            // Here, the control is in the process of disconnecting.
            // We want to ensure the external components are left
            // in a nice state. We do this by checking if the control has
            // been left in press/prepress, or in touch, and if so, we
            // externally send a touch off or release as appropriate.
            if (lastSendPressOrPrePress) {
                // Release is sent before touch off, and both are sent before
                // base.ProcessDisconnection, so the release passes through this class's Send and
                // clears the flag before the base cleanup runs.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                                  "ProcessDisconnection: Send release from proxy control {0}",
                                  this);
                Send(new SwitchValueEventArgs(SwitchEventType.Release, (short)
                     subscriber.UnregisterMenu.SurfaceId));
            }

            if (touched) {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                                  "ProcessDisconnection: Send touch off from proxy control {0}",
                                  this);
                // The surface id is cast to short, so an id above short.MaxValue would wrap.
                Send(new TouchValueEventArgs(TouchEventType.Off, (short) subscriber.UnregisterMenu.SurfaceId));
            }

            base.ProcessDisconnection();
        }

        /// <summary>
        /// Send should just ensure we are mimicing the actions of the
        /// control and not sending rubbish.
        /// </summary>
        /// <param name="e"></param>
        public override void Send(ValueEventArgs e) {
            // Only switch and touch values update the flags; any other value type passes straight
            // to base.Send and leaves the last press and touch state as it was.
            var switchValue = e as SwitchValueEventArgs;
            if (switchValue != null) {
                // Any switch value other than Press or Prepress, including Release, clears the
                // flag, so a Press followed by a Release means no release is sent on
                // disconnection.
                lastSendPressOrPrePress = switchValue.SwitchValue == SwitchEventType.Press ||
                                  switchValue.SwitchValue == SwitchEventType.Prepress;

                if ((trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Information))) {
                    System.Console.WriteLine("Send: Checking for press/prepress sets m_lastSendPressOrPrePress to {0} for control {1}",
                                           lastSendPressOrPrePress, this);
                }
            }
            else {
                var touchValue = e as TouchValueEventArgs;
                if (touchValue != null) {
                    // Any touch value other than On clears the flag.
                    touched = touchValue.TouchValue == TouchEventType.On;

                    if ((trace.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Information))) {
                        System.Console.WriteLine("Send: Checking for touch on/off sets m_touched to {0} for control {1}",
                                               touched, this);
                    }
                }
            }
            base.Send(e);
        }
        #region Virtuals

        /// <summary>
        /// Dumps the data in a human readible form to the console.
        /// </summary>
        /// <param name="preamble">Preceeds the data.</param>
        public override void Show(string preamble) {
            base.Show(preamble);
            System.Console.WriteLine("{0}Function handle: {1}", preamble, functionHandle);
            System.Console.WriteLine("{0}Control handle: {1}", preamble, controlHandle);
            if (lastPrepare == null) {
                System.Console.WriteLine("{0}Last returned prepare is NULL.", preamble);
            }
            else {
                System.Console.WriteLine("{0}Last returned prepare data:", preamble);
                System.Console.WriteLine("{0}  {1}", preamble, lastPrepare);
            }
            if (lastDisplay == null) {
                System.Console.WriteLine("{0}Last returned display is NULL.", preamble);
            }
            else {
                System.Console.WriteLine("{0}Last returned display data:", preamble);
                System.Console.WriteLine("{0}  {1}", preamble, lastDisplay);
            }
            System.Console.WriteLine("{0}Subscriber: {1}", preamble, subscriber);
        }

        /// <summary>
        /// Displays the function details in human readible form.
        /// </summary>
        /// <returns>The function details.</returns>
        public override string ToString() {
            // Guards against a null subscriber, because ToString can run after ExitMenuItem.
            return base.ToString() + " Subscriber:[" +
                   ((subscriber != null) ? subscriber.UnregisterMenu.DiagName : "Null subscriber!") +
                   "] FunHan: " + functionHandle +
                   " ConHan: " + controlHandle;
        }

        #endregion
    }
}
