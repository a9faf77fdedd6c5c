using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;


namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Adaptor that maps LED Values to other LED Values.  On input it just passes along as is to the
    /// main function.  When main function calls DisplayValueChanged(), it looks up the LED Value in
    /// the passed in dictionary to decide what to output to LEDs.  If not in dictionary just passes the
    /// input through as is.
    /// </summary>
    public class MappedLedValueSwitch
    {
        /// <summary>
        /// The Severity TraceSource
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MappedLedValueSwitch");


        /// <summary>
        /// Control for interfacing with function we are adapting.
        /// </summary>
        private readonly MappedLedValueSwitchControl _control;

        /// <summary>
        /// The function that gets signalled while adapting the original one.
        /// </summary>
        private readonly MappedLedValueSwitchFunction _function;

        /// <summary>
        /// Flag that if true will pass legends through and not use MappedLedValueSwitchFunctionLegends.
        /// </summary>
        private readonly bool _passLegendsThrough;

        /// <summary>
        /// Dictionary key is from LedValue received from originalFunction. Value is LedValue to send
        /// to LEDs on Displays to take its place.
        ///
        /// If it doesn't have a key to match it will just DisplayValueChanged the LedValue as is.
        /// </summary>
        private readonly Dictionary<LedStatus, LedValueEventArgs> _wrapperCollection;

        /// <summary>
        /// Legends that we want to display for this function.  Default is line of ----
        /// </summary>
        private static readonly string[] DefaultLegends = { "----" };


        /// <summary>
        /// Constructor that takes  Function Id and uses Assigner to get handle to the underlying function.
        /// The underlying function will need to create one this subscheme's adaptor control before trying
        /// to assign controls to subschemes like this.
        /// </summary>
        /// <param name="originalFunctionName">Name of the original function.</param>
        /// <param name="originalFunctionRegularity">Regularity of the Id of original function.</param>
        /// <param name="originalFunctionRegular">Regular of the Id of original function.</param>
        /// <param name="originalFunctionIndex">Index of the Id of original function.</param>
        /// <param name="mappedLedSwitchFunctionName">Name of this new function.</param>
        /// <param name="mappingDictionary">Dictionary key is LedValue that is output by originalfunction's
        /// Display().  Value is LedValue to send to LEDs on Displays to take its place.  If there is
        /// no key for a LedValue passed in, then it just sends it as is to LEDs.</param>
        /// <param name="mappedLedSwitchFunctionLegends">Array of legends. If null then just passes
        /// legends of the underlying function through as is. Defaults to null.</param>
        /// <param name="originalFunctionLocation">Location of the original function. Defaults to current
        /// location.  Means that it ignores the Regularity, Regular ID arguments</param>
        public MappedLedValueSwitch(string originalFunctionName,
            AssignerRegularity originalFunctionRegularity, int originalFunctionRegular,
            int originalFunctionIndex, string mappedLedSwitchFunctionName,
            Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
            string[] mappedLedSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.CurrentLocation)
            : this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex),
            mappedLedSwitchFunctionName, mappingDictionary, mappedLedSwitchFunctionLegends, originalFunctionLocation)

        { }


        /// <summary>
        /// Constructor that creates new MappedLedValueSwitch and hooks it up to a function specicifed by
        /// functionIdToLoad. Also creates a handle (control) for itself to send the function it adapts data to.
        /// </summary>
        /// <param name="originalFunctionId">Function Id of the original function.</param>
        /// <param name="mappedLedSwitchFunctionName">Name of this new function.</param>
        /// <param name="mappingDictionary">Dictionary key is LedValue that is output by originalfunction's
        /// Display().  Value is LedValue to send to LEDs on Displays to take its place.  If there is
        /// no key for a LedValue passed in, then it just sends it as is to LEDs.</param>
        /// <param name="mappedLedSwitchFunctionLegends">Array of legends. If null then just passes original function
        /// legends through as is. Defaults to null.</param>
        /// <param name="originalFunctionLocation">Location of the original function. Defaults to current
        /// location.  Means that it ignores the Regularity, Regular ID components of functionId</param>
        public MappedLedValueSwitch(FunctionId originalFunctionId, string mappedLedSwitchFunctionName,
            Dictionary<LedStatus, LedValueEventArgs> mappingDictionary,
            string[] mappedLedSwitchFunctionLegends = null,
            AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.CurrentLocation)

        {
            // The assigner is fetched first so that the control and the function below can be
            // built before the single AssignById call at the end wires them together.
            var assigner = Assigner.TheAssigner;

            // Store dictionary
            _wrapperCollection = mappingDictionary;

            // Setup pass through legend flag
            _passLegendsThrough = mappedLedSwitchFunctionLegends == null;

            // Setup Legends, default if none supplied
            var legends = mappedLedSwitchFunctionLegends ?? DefaultLegends;

            // Setup Control
            var controlName = mappedLedSwitchFunctionName + "MappedLedValueSwitchControl";
            // Create control to get ID we will be trying to assign to.
            _control = new MappedLedValueSwitchControl(controlName, originalFunctionId.Regularity,
                originalFunctionId.Regular, originalFunctionId.Index, this);

            // Setup function - we are setting this as a key adaptor so make it a state
            // button by default.
            _function = new MappedLedValueSwitchFunction(mappedLedSwitchFunctionName,
                originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this, legends);

            // Now go and assign control to function. Control will handle all data flows.
            assigner.AssignById(_control, originalFunctionId, originalFunctionLocation);
        }


        /// <summary>
        /// Property so that the function can get to it.  In case we decide not to pass it through.
        /// </summary>
        public bool PassLegendsThrough => _passLegendsThrough;


        /// <summary>
        /// Once adaptor has been constructed get this to access function it adapts.
        /// </summary>
        public AssignerFunction MappedLedAssignerFunction => _function;


        /// <summary>
        /// Handle a display value changed event from the underlying function, and use dictionary if there
        /// is a key available, otherwise just pass LedValueEventArgs through.
        /// </summary>
        /// <param name="ledValueEventArgs">LedValueEventArgs to call DisplayValueChanged with.</param>
        protected void ControlDispayValueChanged(LedValueEventArgs ledValueEventArgs)
        {
            // Filled by TryGetValue only when the incoming LED status is a key in the mapping
            // dictionary.
            LedValueEventArgs mappingLedValueEventArgs;


            // See if we have an entry in dictionary otherwise just output as is.
            if (_wrapperCollection.TryGetValue(ledValueEventArgs.LedStatus, out mappingLedValueEventArgs))
            {
                // A mapped entry replaces the whole LedValueEventArgs, so colour or other fields
                // in the original event are not carried over, only the mapped value is shown.
                _function.SendToDisplays(mappingLedValueEventArgs);
            }
            else
            {
                // Statuses with no key reach the displays unchanged, so an empty dictionary makes
                // this adaptor a plain pass-through for LED values.
                _function.SendToDisplays(ledValueEventArgs);
            }
        }


        /// <summary>
        /// Subclass of AssignerControl so we can override its methods.
        /// </summary>
        protected class MappedLedValueSwitchControl : AssignerControl
        {
            /// <summary>
            /// Reference to the adaptor that owns this control.
            /// </summary>
            private readonly MappedLedValueSwitch _adaptor;


            /// <summary>
            /// Constructor requires name to use
            /// </summary>
            /// <param name="name">Name of control</param>
            /// <param name="regularity">Regularity of Id to try to assign to</param>
            /// <param name="regular">Regular of Id to try to assign to</param>
            /// <param name="index">Index of Id to try to assign to</param>
            /// <param name="adaptor">The adaptor class</param>
            public MappedLedValueSwitchControl(string name, AssignerRegularity regularity, int regular,
                int index, MappedLedValueSwitch adaptor)
                : base(name, regularity, regular, index)
            {
                // The control keeps the owning adaptor so that Display and Prepare can reach the
                // adaptor's private function and mapping.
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
                // Only LED values can be looked up in the mapping dictionary, so any other
                // ValueEventArgs is rejected here.
                var ledValueEventArgs = e as LedValueEventArgs;


                // If format input is wrong then trace and return.
                if (ledValueEventArgs == null)
                {
                    // The wrong type is traced as an error rather than thrown, so one bad Display
                    // call from the underlying function does not stop later ones.
                    TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "MappedLedValueSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                        typeof(LedValueEventArgs));
                    // Nothing reaches the displays for a rejected value, so the LEDs keep showing
                    // their last state.
                    return;
                }

                // Call adaptor to handle display value changed
                _adaptor.ControlDispayValueChanged(ledValueEventArgs);
            }


            /// <summary>
            /// Pass on prepare data as is to function.
            ///
            /// </summary>
            /// <param name="e">Incoming prepare data</param>
            public override void Prepare(PrepareEventArgs e)
            {
                // Legends are passed on only when no legends of its own were given to the
                // constructor; the three other options are always passed as true.
                HelperFunctions.PassOnPrepareData(e, _adaptor._function,
                    _adaptor.PassLegendsThrough, true, true, true);
            }
        }

        /// <summary>
        /// Subclass of AssignerFunction so we can override its methods.
        /// </summary>
        protected class MappedLedValueSwitchFunction : AssignerFunction
        {
            /// <summary>
            /// Four characters, matching the width of the "----" default legend.
            /// </summary>
            public const int ShortLegendLength = 4;

            /// <summary>
            /// Reference to MappedLedValueSwitchAdaptor
            /// </summary>
            private readonly MappedLedValueSwitch _adaptor;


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
            public MappedLedValueSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity,
                int functionToCreateRegular, int functionToCreateIndex, MappedLedValueSwitch adaptor, string[] legends)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex,
                DisplayAs.Button, null, InputValidity.NotUsed, OutputValidity.Assigned,
                DisplayUnits.CurrentFunctionUnits, LedColourType.Default, true)
            {
                // Set before AddLegends so the adaptor reference is in place before this function
                // is used.
                _adaptor = adaptor;

                // Legends are never null here, because the constructor replaces a null array with
                // the "----" default before building this function.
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
                // Verbose only, so input forwarding can be traced without raising errors in normal
                // use.
                TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "Adaptor sending {0} to underlying function via control", e);
                // Input flows straight back to the underlying function through the control,
                // unchanged; only the LED output side is remapped by this adaptor.
                _adaptor._control.Send(e);
            }
        }
    }
}
