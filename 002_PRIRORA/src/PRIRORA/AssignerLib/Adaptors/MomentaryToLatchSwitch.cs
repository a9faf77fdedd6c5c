using System;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Adaptor that sits in between a Momentary Switch function and its callers, and using its knowledge
    /// of when a button connected to it is First UP and Last UP, decides when to send off True and False Button
    /// press messages to underlying function so that it can then know a button was pressed an released.
    /// The underlying function only knows it received a True or False call.
    /// </summary>
    public class MomentaryToLatchSwitch
    {
        /// <summary>
        /// The Severity TraceSource
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MomentaryToLatchSwitch");


        /// <summary>
        /// Control for obtaining data from and sending it to underlying key function.
        /// </summary>
        private readonly MomentaryToLatchSwitchControl _control;

        /// <summary>
        /// The function that gets signalled while adapting the original one.
        /// </summary>
        private readonly MomentaryToLatchSwitchFunction _function;

        /// <summary>
        /// Flag that if true will pass a Last Up Forced through when it arrives soon enough after
        /// the press started, so that a short momentary press also emits.
        /// </summary>
        private readonly bool _latchThroughMomentaryButtonPress;

        /// <summary>
        ///  If true passes legends through to point where assigned else uses own legends.
        /// </summary>
        private readonly bool _passLegendsThrough;

        /// <summary>
        /// Legends used when none are supplied.
        /// </summary>
        private static readonly string[] DefaultLegends = { "----" };

        /// <summary>
        /// True when the control is assigned and its LED is not off, so that Last Up is sent on
        /// as Last Up Forced rather than Direct Last Up.
        /// </summary>
        private bool ControlIsOn =>
            ControlLastOutputValidity == OutputValidity.Assigned &&
                ControlLastDisplayValue != null && ControlLastDisplayValue.LedStatus != LedStatus.Off;


        /// <summary>
        /// Constructor that takes  Function Id and uses Assigner to get handle to the underlying function.
        /// The underlying function will need to create one this subscheme's adaptor control before trying
        /// to assign controls to subschemes like this.
        /// </summary>
        /// <param name="originalFunctionName">Name of the original function.</param>
        /// <param name="originalFunctionRegularity">Regularity of the Id of original function.</param>
        /// <param name="originalFunctionRegular">Regular of the Id of original function.</param>
        /// <param name="originalFunctionIndex">Index of the Id of original function.</param>
        /// <param name="latchingSwitchFunctionName">Name of this new function.</param>
        /// <param name="pressMomentaryHoldLatching">Whether to allow presses of momentary button but send
        /// as Press Hold Latching instead.  Otherwise momentary button press wont emit.  Defaults to false.</param>
        /// <param name="latchingSwitchFunctionLegends">Array of legends. If null then just passes
        /// parent legends through as is. Defaults to null.</param>
        /// <param name="originalFunctionLocation">Location of the original function. Defaults to current
        /// location.  Means that it ignores the Regularity, Regular ID arguments</param>
        public MomentaryToLatchSwitch(string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular,
            int originalFunctionIndex, string latchingSwitchFunctionName,
            bool pressMomentaryHoldLatching = false,
            string[] latchingSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.CurrentLocation)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
            latchingSwitchFunctionName, pressMomentaryHoldLatching, latchingSwitchFunctionLegends,
            originalFunctionLocation)

        { }


        /// <summary>
        /// Constructor that creates new MomentaryToLatchSwitch and hooks it up to a function specicifed by
        /// functionIdToLoad. Also creates a handle (control) for itself to send the function it adapts data to.
        /// </summary>
        /// <param name="originalFunctionId">Function Id of the original function.</param>
        /// <param name="latchingSwitchFunctionName">Name of this new function.</param>
        /// <param name="pressMomentaryHoldLatching">Whether to allow presses of momentary button but send
        /// as Press Hold Latching instead.  Otherwise momentary button press wont emit.  Defaults to false.</param>
        /// <param name="latchingSwitchFunctionLegends">Array of legends. If null then just passes
        /// legends through as is. Defaults to null.</param>
        /// <param name="originalFunctionLocation">Location of the original function. Defaults to current
        /// location.  Means that it ignores the Regularity, Regular ID components of functionId</param>
        public MomentaryToLatchSwitch(FunctionId originalFunctionId, string latchingSwitchFunctionName,
            bool pressMomentaryHoldLatching = false,
            string[] latchingSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.CurrentLocation)

        {
            // The assigner is fetched first, but AssignById is left until the end so the control
            // and function exist before any data can flow.
            var assigner = Assigner.TheAssigner;

            // Pass momentary button press through (as press hold latching)
            // or pass through only press hold release.  Latching to emulate a progressive type button.
            _latchThroughMomentaryButtonPress = pressMomentaryHoldLatching;

            // Setup pass through legend flag
            _passLegendsThrough = latchingSwitchFunctionLegends == null;

            // Setup Legends, default if none supplied
            var legends = latchingSwitchFunctionLegends ?? DefaultLegends;

            // Setup Control
            var controlName = latchingSwitchFunctionName + "MomentaryToLatchSwitchControl";
            // Create control to get ID we will be trying to assign to.
            _control = new MomentaryToLatchSwitchControl(controlName, originalFunctionId.Regularity,
                originalFunctionId.Regular, originalFunctionId.Index, this);

            // Setup function - we are setting this as a key adaptor so make it a state
            // button by default.
            _function = new MomentaryToLatchSwitchFunction(latchingSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);

            // Now go and assign control to function. Control will handle all data flows.
            assigner.AssignById(_control, originalFunctionId, originalFunctionLocation);
        }

        /// <summary>
        /// Once adaptor has been constructed get this to access function it adapts.
        /// </summary>
        public AssignerFunction LatchingAssignerFunction => _function;


        /// <summary>
        /// Property so that the function can get to it.  In case we decide not to pass it through.
        /// </summary>
        public bool PassLegendsThrough => _passLegendsThrough;


        /// <summary>
        /// Property that contains the last output validity from Control (which tells us
        /// if parent key has been assigned and if this key is allowed to emit out).
        /// </summary>
        private OutputValidity ControlLastOutputValidity { get; set; }


        /// <summary>
        /// Property that contains the last display value from Control (which affects what this button will
        /// send on Last Up).
        /// </summary>
        private LedValueEventArgs ControlLastDisplayValue { get; set; }


        /// <summary>
        /// Handle a display value changed event from the underlying function.
        /// We pass the LedValue on to Displays and store it so that Last Up can check whether
        /// the LED is on.
        /// </summary>
        /// <param name="ledValueEventArgs">LedValueEventArgs to call DisplayValueChanged with.</param>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Pass LED state on to Displays.
            _function.SendToDisplays(ledValueEventArgs);

            // Store this state so we can pass it on next time when doing LastUp
            ControlLastDisplayValue = ledValueEventArgs;
        }


        /// <summary>
        /// Subclass of AssignerControl so we can override its methods.
        /// </summary>
        protected class MomentaryToLatchSwitchControl : AssignerControl
        {
            /// <summary>
            /// Reference to the adaptor that owns this control.
            /// </summary>
            private readonly MomentaryToLatchSwitch _adaptor;


            /// <summary>
            /// Constructor that just passes in name of this control and other ids to the base class.
            /// This is the constuctor where we have been given the full Id.
            /// </summary>
            /// <param name="name">Name of control</param>
            /// <param name="regularity">Regularity of Id to try to assign to</param>
            /// <param name="regular">Regular of Id to try to assign to</param>
            /// <param name="index">Index of Id to try to assign to</param>
            /// <param name="adaptor">The adaptor class</param>
            public MomentaryToLatchSwitchControl(string name, AssignerRegularity regularity, int regular,
                int index, MomentaryToLatchSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                // The control keeps the owning adaptor so that Display and Prepare can update the
                // adaptor's stored LED value and output validity.
                _adaptor = adaptor;
            }


            /// <summary>
            /// Override Display for handling input from original functionToReceive.Display() calls.
            ///
            /// Check we received the correct type, if so then pass it off to adaptor.
            /// </summary>
            /// <param name="e"></param>
            public override void Display(ValueEventArgs e)
            {
                // Only LED values can be stored and later checked by ControlIsOn, so any other
                // ValueEventArgs is rejected here.
                var ledValueEventArgs = e as LedValueEventArgs;


                // If format input is wrong then trace and return.
                if (ledValueEventArgs == null)
                {
                    // The wrong type is traced as an error rather than thrown, so the stored LED
                    // value stays as it was.
                    TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "MomentaryToLatchSwitchControl.MomentaryToLatchSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(LedValueEventArgs));
                    // Returning here leaves ControlLastDisplayValue untouched, so the next Last Up
                    // decision uses the last valid LED state.
                    return;
                }

                // Call Parent Handle override to handle display value changed
                _adaptor.ControlDispayValueChanged(ledValueEventArgs);
            }


            /// <summary>
            /// Store prepare information from parent.
            ///
            /// </summary>
            /// <param name="e">Incoming prepare data</param>
            public override void Prepare(PrepareEventArgs e)
            {
                // Legends are passed on only when no legends of its own were given to the
                // constructor.
                HelperFunctions.PassOnPrepareData(e, _adaptor._function,
                    _adaptor.PassLegendsThrough, true, true, true);

                // Store from parent for later use.
                _adaptor.ControlLastOutputValidity = e.OutputValid;
            }
        }

        /// <summary>
        /// Subclass of AssignerFunction so we can override its methods.
        /// </summary>
        protected class MomentaryToLatchSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// The longest time allowed between the start of a press and a Last Up Forced for the
            /// Last Up Forced to still be passed through to the underlying key.
            /// </summary>
            private const double LatchingCriticalTimeMilliSec = 300.0;

            /// <summary>
            /// Wall time when the press started (Direct First Up).
            /// </summary>
            private int? _firstUpLastUpStartWallTimeMilliSec;

            /// <summary>
            /// Start time carried over at Direct Last Up, compared against when Last Up Forced arrives.
            /// </summary>
            private int? _lastUpLastUpEndWallTimeMilliSec;


            /// <summary>
            /// Reference to MomentaryToLatchSwitchAdaptor
            /// </summary>
            private readonly MomentaryToLatchSwitch _adaptor;


            /// <summary>
            /// Create a normal function, but one that modifies the behaviour of a function to which it is
            /// assigned. It is given a control (function functionKeyToModify), for which it acts as a subscheme
            /// To call that function (as though calling its IFunctionControl interface),
            /// use the FunctionAs methods.
            ///
            /// This function instance must then be assigned by the main scheme, as though it were going to
            /// become the instance in use; and then, when asked to create, it must create functionKeyToModify as
            /// though it were to be used, but pass its own control (this), instead of its own.
            /// </summary>
            /// <param name="functionToCreateName">Name of function being created.</param>
            /// <param name="functionToCreateRegularity">Regularity of function being created.</param>
            /// <param name="functionToCreateRegular">Regular of function being created.</param>
            /// <param name="functionToCreateIndex">Index of function being created.</param>
            /// <param name="adaptor">The adaptor class, that overrides the implementor's methods.</param>
            /// <param name="legends">Legends to create with.</param>
            public MomentaryToLatchSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity,
                int functionToCreateRegular, int functionToCreateIndex, MomentaryToLatchSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                DisplayAs.Button, null, InputValidity.NotUsed, OutputValidity.Assigned,
                DisplayUnits.CurrentFunctionUnits, LedColourType.Default, true)
            {
                // Set before AddLegends so Input can reach the adaptor's control and flags as soon
                // as this function is used.
                _adaptor = adaptor;

                // Legends are never null here, because the constructor replaces a null array with
                // the "----" default.
                AddLegends(legends);
            }


            /// <summary>
            /// All subclasses of AssignerFunction must implement an Input method to be called when
            /// the underlying function calls SetValue or RampValue.
            /// This method is then expected to use Output to pass the value through to any scheme assigned to it.
            /// </summary>
            /// <param name="e">Incoming data.</param>
            protected internal override void Input(ValueEventArgs e)
            {
                // Press timing only applies to switch events, so any other ValueEventArgs is
                // rejected.
                var switchValueEventArgs = e as SwitchValueEventArgs;


                // If format input is wrong then trace and return.
                if (switchValueEventArgs == null)
                {
                    // The wrong type is traced and dropped, and the stored press times are left as
                    // they were.
                    TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "MomentaryToLatchSwitch.Function.Input() called, but value isn't SwitchValueEventArgs");
                    // Nothing is sent to the control for a rejected value.
                    return;
                }

                // The sequence handled is First Up, then Last Up, then an optional Last Up Forced.
                // The start time moves from the First Up field to the Last Up field so that the
                // Forced check runs only after a Last Up has been seen.
                switch (switchValueEventArgs.SwitchValue)
                {
                    // If any First Up then store time value before/first thing.
                    case SwitchEventType.DirectFirstUp:
                        // Store the start time so we can compare against end
                        _firstUpLastUpStartWallTimeMilliSec = Environment.TickCount;


                        // Pass through to rest of system.
                        SendToControl(switchValueEventArgs);
                        // The First Up itself is always forwarded; only the Last Up and Last Up
                        // Forced events are reshaped.
                        break;

                    // If any Last Up then keep start time and send value depending on LED state.
                    case SwitchEventType.DirectLastUp:

                        // The press start time, not the release time, is carried over. A Last Up
                        // Forced is then timed from the start of the press. For example, First Up
                        // at tick 1000 and Forced at tick 1250 gives 250 ms, which is within 300
                        // and is passed on; Forced at tick 1400 gives 400 ms and is dropped.
                        _lastUpLastUpEndWallTimeMilliSec = _firstUpLastUpStartWallTimeMilliSec;

                        // Pass data off
                        SendToControl(_adaptor.ControlIsOn
                            ? new SwitchValueEventArgs(SwitchEventType.LastUpForced, switchValueEventArgs.SurfaceId)
                            : new SwitchValueEventArgs(SwitchEventType.DirectLastUp, switchValueEventArgs.SurfaceId));
                        // When ControlIsOn is true (assigned and LED not Off), the release is sent
                        // on as Last Up Forced. Otherwise it is sent on as a Direct Last Up.
                        // Either way, the original SurfaceId is kept.
                        break;

                    // If any Last Up Forced then check between time and output value.
                    case SwitchEventType.LastUpForced:
                        // If flag is set and press was short enough, pass it through.
                        if (_adaptor._latchThroughMomentaryButtonPress && _lastUpLastUpEndWallTimeMilliSec != null &&
                            Environment.TickCount - _lastUpLastUpEndWallTimeMilliSec.Value <= LatchingCriticalTimeMilliSec)
                        {
                            // This is sent only when the quick-press option is set and a Last Up
                            // came before it. Without the option, an incoming Last Up Forced is
                            // never forwarded.
                            SendToControl(switchValueEventArgs);
                        }

                        // Both times are cleared after every Last Up Forced, whether or not it was
                        // forwarded. A second Forced without a new press is then dropped, because
                        // the null check fails.
                        _lastUpLastUpEndWallTimeMilliSec = null;
                        // Clearing the start time as well means a later Last Up with no fresh
                        // First Up carries over null, so a following Forced cannot pass.
                        _firstUpLastUpStartWallTimeMilliSec = null;
                        // Leaves the switch with no press in progress, ready for the next First
                        // Up.
                        break;

                    // Pass other values through as is
                    default:
                        // Other switch events are forwarded unchanged and do not touch the stored
                        // press times.
                        SendToControl(switchValueEventArgs);
                        break;
                }

            }

            /// <summary>
            /// All switch output goes back to the underlying function through the adaptor's single
            /// control.
            /// </summary>
            private void SendToControl(SwitchValueEventArgs switchValueEventArgs)
            {
                // Pass through to rest of system via control.
                _adaptor._control.Send(switchValueEventArgs);
            }
        }

    }
}
