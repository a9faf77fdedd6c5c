using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Adaptor that can be used to take a Button press and turn it into an switch button that sends a True when
    /// it is pushed on and False when this button is pushed off.
    /// </summary>
    public class OnOffSwitches
    {
        /// <summary>
        /// Control for obtaining data from and sending it to underlying key function.
        /// </summary>
        private readonly OnOffSwitchesControl _control;

        /// <summary>
        /// The Severity TraceSource
        /// </summary>
        static private readonly SeverityTraceSource TraceSource = new SeverityTraceSource("OnOffSwitches");

        /// <summary>
        /// Function that flags when on switch detected.
        /// </summary>
        private readonly AssignerFunction _onSwitchFunction;

        /// <summary>
        /// Function that flags when off switch detected.
        /// </summary>
        private readonly AssignerFunction _offSwitchFunction;

        /// <summary>
        /// Store last display value received so we can compare on method events to see if we need
        /// to generate a new command.
        /// </summary>
        private LedValueEventArgs _controlLastDisplayValue;

        /// <summary>
        /// Store whether to pass base colour (the colour the buttone was when created) through to function.
        /// </summary>
        private readonly bool _passBaseColourThroughToOnSwitch;

        /// <summary>
        /// Store whether to pass base colour (the colour the buttone was when created) through to function.
        /// </summary>
        private readonly bool _passBaseColourThroughToOffSwitch;

        /// <summary>
        /// Store whether to create On Button legends or force given legends.
        /// </summary>
        private readonly bool _createOnSwitchLegends;

        /// <summary>
        /// Store whether to create Off Button legends or force given legends.
        /// </summary>
        private readonly bool _createOffSwitchLegends;


        /// <summary>
        /// Constructor that creates new OnOffSwitches and hooks it up to a function specicifed
        /// by the given Function and location. Also creates a handle (control) for itself
        /// to send the function it follows data to.
        /// </summary>
        /// <param name="originalFunctionName">Function name of the function to load option from.</param>
        /// <param name="originalFunctionRegularity">Regularity of the Id of function to load option from.</param>
        /// <param name="originalFunctionRegular">Regular of the Id of function to load option from.</param>
        /// <param name="originalFunctionIndex">Index of the Id of function to load option from.</param>
        /// <param name="originalFunctionLocation">Location of function to create.</param>
        /// <param name="onSwitchFunctionName">Name of function follower to use for button on config.</param>
        /// <param name="offSwitchFunctionName">Name of function follower to use for button off config.</param>
        /// <param name="onSwitchFunctionLegends">Array of legends for switch on.
        /// If null then just passes legends through as is.</param>
        /// <param name="offSwitchFunctionLegends">Array of legends for switch off
        /// If null then just passes legends through as is.</param>
        /// <param name="onSwitchBaseColour">Function colour of switch on. Defaults to Default colour.</param>
        /// <param name="offSwitchBaseColour">Function colour of switch off. Defaults to Default colour.</param>
        public OnOffSwitches(string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular,
            int originalFunctionIndex, AssignerFunctionLocation originalFunctionLocation,
            string onSwitchFunctionName, string offSwitchFunctionName,
            string[] onSwitchFunctionLegends = null,
            string[] offSwitchFunctionLegends = null,
            LedColourType onSwitchBaseColour = LedColourType.Default,
            LedColourType offSwitchBaseColour = LedColourType.Default)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
            onSwitchFunctionName, offSwitchFunctionName, onSwitchFunctionLegends, offSwitchFunctionLegends,
            onSwitchBaseColour, offSwitchBaseColour, originalFunctionLocation)
        { }


        /// <summary>
        /// Constructor that creates new OnOffSwitches and hooks it up to a function specicifed
        /// by the given Function and location. Also creates a handle (control) for itself
        /// to send the function it follows data to.
        /// </summary>
        /// <param name="originalFunctionId">Function Id of the function to load option from.</param>
        /// <param name="onSwitchFunctionName">Name of function follower to use for button on config.</param>
        /// <param name="offSwitchFunctionName">Name of function follower to use for button off config.</param>
        /// <param name="onSwitchFunctionLegends">Array of legends for switch on.
        /// If null then just passes legends through as is.</param>
        /// <param name="offSwitchFunctionLegends">Array of legends for switch off
        /// If null then just passes legends through as is.</param>
        /// <param name="onSwitchBaseColour">Function colour of switch on. Defaults to Default colour.</param>
        /// <param name="offSwitchBaseColour">Function colour of switch off. Defaults to Default colour.</param>
        /// <param name="originalFunctionLocation">Location of function to create.</param>
        public OnOffSwitches(FunctionId originalFunctionId,
            string onSwitchFunctionName, string offSwitchFunctionName,
            string[] onSwitchFunctionLegends = null,
            string[] offSwitchFunctionLegends = null,
            LedColourType onSwitchBaseColour = LedColourType.Default,
            LedColourType offSwitchBaseColour = LedColourType.Default,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.CurrentLocation)

        {
            // Setup Control
            var controlName = onSwitchFunctionName + ".OnOffSwitchesControl";

            // Create control to get ID we will be trying to assign to.
            _control = new OnOffSwitchesControl(controlName, originalFunctionId.Regularity,
                originalFunctionId.Regular, originalFunctionId.Index, this);

            // Store legend settings.
            _createOnSwitchLegends = onSwitchFunctionLegends == null;
            // A null legend array for either button means its legends are rebuilt from the
            // underlying function's legends during Prepare, with "On" or "Off" added.
            _createOffSwitchLegends = offSwitchFunctionLegends == null;

            // Setup function - we are setting this as a key adaptor so make it a state
            // button by default.
            _onSwitchFunction = new OnOffSwitchesFunction(onSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this,
                onSwitchFunctionLegends, onSwitchBaseColour, true);
            // Both buttons share the underlying function's Id parts. The last argument is the only
            // thing that makes one the On button and the other the Off button.
            _offSwitchFunction = new OnOffSwitchesFunction(offSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this,
                offSwitchFunctionLegends, offSwitchBaseColour, false);

            // A base colour of Default means the underlying function's colour is passed through.
            // Any other colour is kept as this button's own.
            _passBaseColourThroughToOnSwitch = onSwitchBaseColour == LedColourType.Default;
            // Set, like the On flag, before AssignById, so both flags are in place before the
            // control is assigned.
            _passBaseColourThroughToOffSwitch = offSwitchBaseColour == LedColourType.Default;

            // Now go and assign control to function. Control will handle all data flows.
            Assigner.TheAssigner.AssignById(_control, originalFunctionId, originalFunctionLocation);
        }


        /// <summary>
        /// Once adaptor has been constructed get this to access function it adapts.
        /// </summary>
        public AssignerFunction OnSwitchFunction => _onSwitchFunction;


        /// <summary>
        /// Once adaptor has been constructed get this to access function it adapts.
        /// </summary>
        public AssignerFunction OffSwitchFunction => _offSwitchFunction;


        /// <summary>
        /// Property to make it more understandale when creating scheme.
        /// </summary>
        private bool PassBaseColourThroughToOnSwitch => _passBaseColourThroughToOnSwitch;


        /// <summary>
        /// Property to make it more understandale when creating scheme.
        /// </summary>
        private bool PassBaseColourThroughToOffSwitch => _passBaseColourThroughToOffSwitch;


        /// <summary>
        /// Property so we can pass Create On Switch legends to key scheme.
        /// </summary>
        private bool CreateOnSwitchLegends => _createOnSwitchLegends;


        /// <summary>
        /// Property so we can pass Create Off Switch legends to key scheme.
        /// </summary>
        private bool CreateOffSwitchLegends => _createOffSwitchLegends;


        /// <summary>
        /// Used to check whether display value has been set - so we know it is not first rx and also
        /// that the colour state is not the "off" state.
        /// </summary>
        private bool DisplayIsOn => _controlLastDisplayValue != null &&
            _controlLastDisplayValue.LedStatus != LedStatus.Off;


        /// <summary>
        /// Handle a display value changed event from the underlying function.
        /// We check LedValue and if it has an on-like colour we send On Switch, if it has an off-like colour
        /// we send Off Switch.  If the colour has changed we send the new switch value to Displays.
        /// </summary>
        /// <param name="ledValueEventArgs">LedValueEventArgs to call DisplayValueChanged with.</param>
        protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Make sure _control value is up to date.
            _controlLastDisplayValue = ledValueEventArgs;

            // Update switch - if current colour is on like we want to actuate On Switch only
            // if current colour is off like we want to actuate Off Switch only.
            var onSwitch = DisplayIsOn;
            // The On button is lit whenever the underlying LED is anything other than Off.
            _onSwitchFunction.SendToDisplays(onSwitch ? LedValueEventArgs.On : LedValueEventArgs.Off);
            // The Off button always shows the opposite of the On button, so exactly one of the
            // pair is lit after any display change.
            _offSwitchFunction.SendToDisplays(onSwitch ? LedValueEventArgs.Off : LedValueEventArgs.On);
        }


        /// <summary>
        /// Change Switch legends to match options given.
        /// </summary>
        /// <param name="prepareEventArgs">Prepare args so we can work out current legends.</param>
        /// <param name="everySurface">Whether to create legends on every surface with same legends - true,
        /// or just this surface - false.</param>
        private void UpdateLegends(PrepareEventArgs prepareEventArgs, bool everySurface = true)
        {
            // Only a button built with null legends gets legends derived from the underlying
            // function; given legends are never replaced here.
            if (CreateOnSwitchLegends)
            {
                // For example, legends {"Mute","Ch1"} become {"Mute","Ch1 On"}.
                OnSwitchFunction.ReplaceLegends(AppendActionToLegends(prepareEventArgs.Legends, "On"), everySurface);
            }

            // Checked separately, so one button can use given legends while the other derives its
            // own.
            if (CreateOffSwitchLegends)
            {
                // The same legends as the On button, but with "Off" appended instead.
                OffSwitchFunction.ReplaceLegends(AppendActionToLegends(prepareEventArgs.Legends, "Off"), everySurface);
            }
        }

        /// <summary>
        /// Add .Action to every element of array, if array is null returns a single element array
        /// with just .Action
        /// </summary>
        /// <param name="legArray">The LegendArray to add .Action to the end of.</param>
        /// <param name="action">What to add to end of array</param>
        /// <returns>Returns legArray with .Action appended to each element.</returns>
        private string[] AppendActionToLegends(string[] legArray, string action)
        {
            // The result is always the same length as a non-empty input, or a single element
            // for a null or empty input.
            string[] onOffLegends;


            // If argument is null create a default.
            if (legArray == null || legArray.Length == 0)
            {
                // A null or empty input gives just the action word, so the button never ends up
                // with no legend; "On" gives {"On"}.
                onOffLegends = new[] {action};
            }
            else
            {
                // Same length as the input; the head element stays untouched in front of the suffixed copies.
                onOffLegends = new string[legArray.Length];

                // Leave head as is
                onOffLegends[0] = legArray[0];

                // Format others
                var actionString = " " + action;
                // Every input element after the head gets a suffixed copy at the same index.
                // For example, {"A","B"} with "Off" gives {"A","B Off"}.
                for (var index = 1; index < legArray.Length; index++)
                {
                    // The space is added before the action, so "Ch1" becomes "Ch1 On" rather than
                    // "Ch1On".
                    onOffLegends[index] = legArray[index] + actionString;
                }
            }

            // A new array is returned each time; the input array is not modified.
            return onOffLegends;
        }


        /// <summary>
        /// Subclass of AssignerControl so we can override its methods.
        /// </summary>
        private class OnOffSwitchesControl : AssignerControl
        {
            /// <summary>
            /// Reference to the adaptor that owns this control.
            /// </summary>
            private readonly OnOffSwitches _adaptor;


            /// <summary>
            /// Constructor just passes on args to base class.
            /// </summary>
            /// <param name="name">Name of control.</param>
            /// <param name="regularity">Regularity of Id to try to assign to</param>
            /// <param name="regular">Regular of Id to try to assign to</param>
            /// <param name="index">Index of Id to try to assign to</param>
            /// <param name="adaptor">The adaptor class</param>
            public OnOffSwitchesControl(string name, AssignerRegularity regularity, int regular, int index,
                OnOffSwitches adaptor)
                : base(name, regularity, regular, index)
            {
                // The control keeps the owning adaptor so it can update both button functions from
                // Display and Prepare.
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
                // Only LED values can drive the On/Off pair, so any other ValueEventArgs is
                // rejected here.
                if (!(e is LedValueEventArgs ledValueEventArgs))
                {
                    // If format input is wrong then trace and return.
                    TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "OnOffSwitches.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
                        e.GetType(), typeof(LedValueEventArgs));
                    // Returning here leaves both buttons and the stored LED value as they were.
                    return;
                }

                // Call adaptor to handle display value changed
                _adaptor.ControlDisplayValueChanged(ledValueEventArgs);
            }


            /// <summary>
            /// Override for handling Assigner loading and querying details of this control like its
            /// subscheme assigner is doing. (ie button that has subscheme handle needs to know what
            /// it will be passing data onto)
            /// </summary>
            /// <param name="e">Incoming prepare data.</param>
            public override void Prepare(PrepareEventArgs e)
            {
                // False limits the rebuilt legends to this surface only. This runs before
                // PassOnPrepareData, and legends are never passed through, because the first
                // option is false for both calls below.
                _adaptor.UpdateLegends(e, false);

                // Pass on data to switch scheme requesting colour type probing if needed
                HelperFunctions.PassOnPrepareData(e, _adaptor.OnSwitchFunction, false,
                    _adaptor.PassBaseColourThroughToOnSwitch, true, true);
                // The Off button gets the same prepare data, but with its own colour pass-through
                // flag.
                HelperFunctions.PassOnPrepareData(e, _adaptor.OffSwitchFunction, false,
                    _adaptor.PassBaseColourThroughToOffSwitch, true, true);
            }
        }


        /// <summary>
        /// Subclass of AssignerFunction so we can override its methods.
        /// </summary>
        private class OnOffSwitchesFunction : AssignerFunction
        {
            /// <summary>
            /// Reference to OnOffSwitchesAdaptor
            /// </summary>
            private readonly OnOffSwitches _adaptor;

            /// <summary>
            /// Store whether we are on or off, so we can set this in function returns.
            /// </summary>
            private readonly bool _turnOn;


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
            /// <param name="selector">Pass in base colour of function to create.</param>
            /// <param name="turnOn">True if we are turning on, false if we are turning off.</param>
            public OnOffSwitchesFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity,
                int functionToCreateRegular, int functionToCreateIndex, OnOffSwitches adaptor,
                string[] legends, LedColourType selector, bool turnOn)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                DisplayAs.Button, null, InputValidity.NotUsed, OutputValidity.Assigned,
                DisplayUnits.CurrentFunctionUnits, selector, true)
            {
                // Set before AddLegends so that Input can reach the adaptor's control.
                _adaptor = adaptor;
                // This single flag decides whether this instance behaves as the On button or the
                // Off button in Input.
                _turnOn = turnOn;
                // The "----" default is used here so a button built with null legends still shows
                // something until Prepare replaces its legends.
                AddLegends(legends ?? DefaultLegends);
            }

            /// <summary>
            /// Default legends so we always have some legends to display (the line string).
            /// </summary>
            static private readonly string[] DefaultLegends = { "----" };


            /// <summary>
            /// All subclasses of AssignerFunction must implement an Input method to be called when
            /// the underlying function calls SetValue or RampValue.
            /// This method is then expected to use Output to pass the value through to any scheme assigned to it.
            /// </summary>
            /// <param name="e">Incoming data.</param>
            protected internal override void Input(ValueEventArgs e)
            {
                // Only switch events are translated, so any other ValueEventArgs is rejected.
                var switchValueEventArgs = e as SwitchValueEventArgs;


                // If format input is wrong then trace and return.
                if (switchValueEventArgs == null)
                {
                    // The wrong type is traced and dropped, and nothing is sent to the underlying
                    // function.
                    TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "OnOffSwitchesFunction.Input() called, but value isn't SwitchValueEventArgs");
                    // Nothing is sent to the control for a rejected value.
                    return;
                }

                // The trace names which button of the pair received the event, since both share
                // this class.
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "{0} Adaptor function received input {1}", _turnOn ? "SwitchOn" : "SwitchOff",
                    switchValueEventArgs.SwitchValue);
                // Null means the event is passed on unchanged; true or false means it is resent as
                // Up or Down.
                bool? constructed;
                // The On button passes Up and Down through as they are. The Off button swaps them,
                // so a release on it sends Down to the underlying function.
                switch (switchValueEventArgs.SwitchValue)
                {
                    // A Direct Last Up is treated the same as Up.
                    case SwitchEventType.DirectLastUp:
                    case SwitchEventType.Up:
                        // The On button sends Up, and the Off button sends Down.
                        constructed = _turnOn;
                        break;

                    // A Down press is inverted for the Off button.
                    case SwitchEventType.Down:
                        // The On button sends Down, and the Off button sends Up.
                        constructed = !_turnOn;
                        break;

                    // Every other switch event is left for pass-through.
                    default:
                        constructed = null;
                        break;

                }

                // Pass-through keeps the original event type.
                if (constructed == null)
                {
                    // Pass other Switch values through as is.
                    SendToControl(switchValueEventArgs);
                }
                else
                {
                    // A translated event is always sent as plain Up or Down, keeping the original
                    // SurfaceId, so a Direct Last Up is never forwarded as itself.
                    SendToControl(new SwitchValueEventArgs(constructed.Value ? SwitchEventType.Up : SwitchEventType.Down,
                        switchValueEventArgs.SurfaceId));
                }
            }

            /// <summary>
            /// Both buttons send through the adaptor's single control to the one underlying
            /// function.
            /// </summary>
            private void SendToControl(SwitchValueEventArgs switchValueEventArgs)
            {
                // Verbose only, so forwarding can be followed without raising errors in normal
                // use.
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "Adaptor sending {0} to underlying function via control", switchValueEventArgs.SwitchValue);
                // The adaptor's one shared control carries events from both buttons to the
                // underlying function.
                _adaptor._control.Send(switchValueEventArgs);
            }

        }
    }
}
