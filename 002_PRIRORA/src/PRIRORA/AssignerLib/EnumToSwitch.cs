namespace PRIRORA.AssignerLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using PRIRORA.NetworkTypes;

    /// <summary>
    /// When an instance of this object is created, it adds functions/controls to allow an
    /// enum to be selected on one Surface, and switch functions to allow the enum to be selected,
    /// or cycled through, on another Surface. If the list of Enums to switch between is less
    /// than the enum type, you can use enumValues to specify specific enums to switch between.
    /// The assigner set must add a mute/solo button (switch) which causes switchOnValue or switchOffValue
    /// to be enabled.
    /// </summary>
    /// <typeparam name="TEnum">Type of enum to switch between</typeparam>
    public partial class EnumToSwitch<TEnum> where TEnum : struct
    {
        /// <summary>Action control switch function.</summary>
        private readonly EnumControl<TEnum> enumControl;

        /// <summary>Action switch function.</summary>
        private readonly EnumSwitchFunction<TEnum> enumSwitchFunction;

        /// <summary>List of enums to switch between (use all enums if null).</summary>
        private readonly List<TEnum> enumValues;

        /// <summary>Optional dictionary of Led values.</summary>
        private readonly Dictionary<TEnum, LedValueEventArgs> switchLedValues;

        /// <summary>Object to lock.</summary>
        private readonly object syncRoot = new object();

        /// <summary>Default enums if all enums are wanted.</summary>
        private static readonly List<TEnum> baseEnumValues = new List<TEnum>(Enum.GetValues(typeof(TEnum)).Cast<TEnum>());

        /// <summary>Static shared history of enum that was applied to a certain switch function.</summary>
        private static readonly Dictionary<TEnum, List<TEnum>> history = new Dictionary<TEnum, List<TEnum>>();

        /// <summary>Each Switch function has it's own Led Values.</summary>
        private static readonly Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>> ledValues = new Dictionary<TEnum, Dictionary<TEnum, LedValueEventArgs>>();

        /// <summary>If there are no legends, then just use an empty legend.</summary>
        private static readonly string[] emptyLegend = { "----" };

        /// <summary>Value switched to (enum value).</summary>
        private TEnum activeEnumValue;

        /// <summary>True if the legends are generated.</summary>
        private readonly bool generateLegends;

        /// <summary>True if the colour is generated.</summary>
        private readonly bool generateColour;

        /// <summary>True if the function is not a display only type.</summary>
        private readonly bool isWritableFunction;

        /// <summary>The current switch on value.</summary>
        private TEnum? currentOnValue;

        /// <summary>The current switch off value.</summary>
        private TEnum? currentOffValue;

        /// <summary>Initial On Value needs loading.</summary>
        private bool initialOnNeedsLoading;

        /// <summary>Initial Off Value needs loading.</summary>
        private bool initialOffNeedsLoading;

        /// <summary>
        /// Initialise a new instance of the <see cref="EnumToSwitch{TEnum}"/> class.
        /// </summary>
        /// <param name="enumFunctionName">Raw Enum control name to which you want to switch to a </param>
        /// <param name="enumFunctionRegularity">Regularity of the function to create</param>
        /// <param name="enumFunctionRegular">Regular of the function to create</param>
        /// <param name="enumFunctionIndex">Index of the function to create</param>
        /// <param name="switchFunctionName">The name of the switch function</param>
        /// <param name="switchFunctionLegends">An array of exactly four legends on the OLED display</param>
        /// <param name="enumValue">The enum value to switch.</param>
        /// <param name="enumFunctionLocation">Optionally specify where to find the enum function.</param>
        /// <param name="switchFunctionBaseColour">The LED colour (don't set to use functions state)</param>
        /// <param name="switchOffValue">The enum-to-switch's value (if not null) used if both assigner and enum are switched off</param>
        /// <param name="allowSwitchOnOff">True if the switch function is handling the switch value change.</param>
        /// <param name="displayOnly">True if this is a display only assigner.</param>
        public EnumToSwitch(
            string enumFunctionName,
            AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular,
            int enumFunctionIndex,
            string switchFunctionName,
            string[] switchFunctionLegends,
            TEnum enumValue,
            AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.Here,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOffValue = null,
            bool allowSwitchOnOff = true,
            bool displayOnly = false)
            : this(
                new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionName,
                switchFunctionLegends,
                GetHistory(enumValue),
                GetLedValues(enumValue),
                enumFunctionLocation,
                switchFunctionBaseColour,
                null,
                switchOffValue,
                allowSwitchOnOff,
                displayOnly)
        {
        }

        /// <summary>
        /// Initialise a new instance of the <see cref="EnumToSwitch{TEnum}"/> class.
        /// </summary>
        /// <param name="enumFunctionName">Raw Enum control name to which you want to switch to a </param>
        /// <param name="enumFunctionRegularity">Regularity of the function to create</param>
        /// <param name="enumFunctionRegular">Regular of the function to create</param>
        /// <param name="enumFunctionIndex">Index of the function to create</param>
        /// <param name="switchFunctionName">The name of the switch function</param>
        /// <param name="switchFunctionLegends">An array of exactly four legends on the OLED display</param>
        /// <param name="enumValues">If not null, the enum function will show only these values in the UI</param> 
        /// <param name="switchLedValues">Optional LED values for each enum value.</param>
        /// <param name="enumFunctionLocation">Optionally specify where to find the enum function.</param>
        /// <param name="switchFunctionBaseColour">The LED colour (don't set to use functions state)</param>
        /// <param name="switchOnValue">The enum-to-switch's value (if not null) used if switch is switched on</param>
        /// <param name="switchOffValue">The enum-to-switch's value (if not null) used if both assigner and enum are switched off</param>
        /// <param name="allowSwitchOnOff">True if the switch function is handling the switch value change.</param>
        /// <param name="displayOnly">True if this is a display only assigner.</param>
        public EnumToSwitch(
            string enumFunctionName,
            AssignerRegularity enumFunctionRegularity,
            int enumFunctionRegular,
            int enumFunctionIndex,
            string switchFunctionName,
            string[] switchFunctionLegends = null,
            List<TEnum> enumValues = null,
            Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.Here,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null,
            TEnum? switchOffValue = null,
            bool allowSwitchOnOff = true,
            bool displayOnly = false)
            : this(
                new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
                switchFunctionName,
                switchFunctionLegends,
                enumValues,
                switchLedValues,
                enumFunctionLocation,
                switchFunctionBaseColour,
                switchOnValue,
                switchOffValue,
                allowSwitchOnOff,
                displayOnly)
        {
        }

        /// <summary>
        /// Initialise a new instance of the <see cref="EnumToSwitch{TEnum}"/> class.
        /// </summary>
        /// <param name="enumFunctionId">The function is which to act upon</param>
        /// <param name="switchFunctionName">The name of the switch function to create</param>
        /// <param name="switchFunctionLegends">An array of exactly four legends on the OLED display</param>
        /// <param name="enumValues">If not null, the enum function will show only these values in the UI</param> 
        /// <param name="switchLedValues">Optional LED values for each enum value.</param>
        /// <param name="enumFunctionLocation">Optionally specify where to find the enum function.</param>
        /// <param name="switchFunctionBaseColour">The LED colour (don't set to use functions state)</param>
        /// <param name="switchOnValue">The enum-to-switch's value (if not null) used if switch is switched on</param>
        /// <param name="switchOffValue">The enum-to-switch's value (if not null) used if both assigner and enum are switched off</param>
        /// <param name="allowSwitchOnOff">True if the switch function is handling the switch value change.</param>
        /// <param name="displayOnly">True if this is a display only assigner.</param>
        public EnumToSwitch(
            FunctionId enumFunctionId,
            string switchFunctionName,
            string[] switchFunctionLegends = null,
            List<TEnum> enumValues = null,
            Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,
            AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.Here,
            LedColourType? switchFunctionBaseColour = null,
            TEnum? switchOnValue = null,
            TEnum? switchOffValue = null,
            bool allowSwitchOnOff = true,
            bool displayOnly = false)
        {
            // handle null containers
            this.enumValues = enumValues ?? baseEnumValues;
            // May stay null here; a null dictionary means the switch LED follows presses rather
            // than the enum value.
            this.switchLedValues = switchLedValues;

            // Only build dictionary if display only otherwise you're telling assigner surface that
            // you want an LedValueEventArgs sent over the network, even if the switchLedValue
            // was returned null.
            if (this.switchLedValues == null && displayOnly)
            {
                // Every listed value maps to On, so in display only mode the LED lights for any
                // value in the list and goes off only for values outside it.
                this.switchLedValues = this.enumValues.ToDictionary(e => e, e => LedValueEventArgs.On);
            }

            // set allow switch on off values
            this.currentOnValue = allowSwitchOnOff ? switchOnValue : null;
            // With allowSwitchOnOff false both values stay null, so the On and Off switch events
            // select nothing.
            this.currentOffValue = allowSwitchOnOff ? switchOffValue : null;

            // remember if we need to load the initial on/off values (only when switch on/off setting is allowed and the initial on/off values haven't been set by the user)
            this.initialOnNeedsLoading = !this.currentOnValue.HasValue && allowSwitchOnOff;
            // Loading is deferred until the first query, because the on and off values are derived
            // from the LED map on demand.
            this.initialOffNeedsLoading = !this.currentOffValue.HasValue && allowSwitchOnOff;

            // Create a unique name by which we can identify the assigner control this switch requires, and create it
            string enumControlName = switchFunctionName + "EnumToSwitchControl";
            // The suffix ties the control name to the switch name; two instances with the same
            // switch name would produce the same control name.
            this.enumControl = new EnumControl<TEnum>(enumControlName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);

            // is it generate legends or generate colour?
            this.generateLegends = switchFunctionLegends == null;
            // A null legend array means legends come from prepare data, and the placeholder only
            // fills the display until then.
            switchFunctionLegends = switchFunctionLegends ?? emptyLegend;
            this.generateColour = !switchFunctionBaseColour.HasValue;

            this.isWritableFunction = !displayOnly;

            // Now create the switch function.
            LedMode ledMode = this.switchLedValues != null ? LedMode.LedFollowsFunction : LedMode.LedFollowsPress;
            // A missing base colour is passed as the default colour, and generateColour then lets
            // prepare data replace it.
            this.enumSwitchFunction = new EnumSwitchFunction<TEnum>(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, ledMode, this, switchFunctionLegends, switchFunctionBaseColour ?? default(LedColourType));
            // Assignment happens last, after both the control and the switch function exist, since
            // prepare and display callbacks reach into them.
            Assigner.TheAssigner.AssignById(this.enumControl, enumFunctionId, enumFunctionLocation);
        }

        /// <summary>Gets the switch function for this enum switcher</summary>
        public AssignerFunction SwitchAssignerFunction => this.enumSwitchFunction;

        /// <summary>
        /// Return the switch on value - either loaded (if wasn't known before) or last value.
        /// On the first query of this value, the currentOnValue will either be set with the loaded value (if not already set)
        /// </summary>
        public TEnum? GetSwitchOnValue()
        {
            if (this.initialOnNeedsLoading)
            {
                // A null result is also stored, and the flag is cleared, so an ambiguous LED map
                // is never searched again.
                this.currentOnValue = this.LoadSwitchOnValue();
                this.initialOnNeedsLoading = false;
            }

            return this.currentOnValue;
        }

        /// <summary>
        /// Return the switch off value - either loaded (if wasn't known before) or last value.
        /// </summary>
        public TEnum? GetSwitchOffValue()
        {
            if (this.initialOffNeedsLoading)
            {
                this.currentOffValue = this.LoadSwitchOffValue();
                this.initialOffNeedsLoading = false;
            }

            return this.currentOffValue;
        }

        /// <summary>
        /// Gets the switch enum on value: the single enum value whose LED is not off, if there is exactly one.
        /// </summary>
        /// <returns> The switch enum on value. </returns>
        private TEnum? LoadSwitchOnValue()
        {
            TEnum? result = null;
            // Exactly one lit value must exist; with none, or with two or more, there is no on
            // value and the On press does nothing.
            TEnum[] matches = this.enumValues.Where(this.IsOnValue).ToArray();
            if (matches.Length == 1)
            {
                result = matches[0];
            }

            return result;
        }

        /// <summary>
        /// Gets the switch enum off value: the single enum value whose LED is off or not defined, if there is exactly one.
        /// </summary>
        /// <returns> The switch enum off value. </returns>
        private TEnum? LoadSwitchOffValue()
        {
            TEnum? result = null;
            // With the display only default map every listed value is On, so no off value can be
            // found and the Off press does nothing.
            TEnum[] matches = this.enumValues.Where(this.IsOffOrUndefinedValue).ToArray();
            if (matches.Length == 1)
            {
                result = matches[0];
            }

            return result;
        }

        /// <summary>
        /// Called by <see cref="EnumControl{TConEnum}.Display" /> event
        /// whenever the enum value changes. Just store the value.
        /// Normally, the Switch Function sets the LED state. Only display on
        /// current enum if in LedFollowsFunction mode.
        /// <param name="newValue"> The enum value. </param>
        /// </summary>
        protected virtual void EnumValueChanged(TEnum newValue)
        {
            LedValueEventArgs ledValue;
            // A value missing from the map, or a null map, turns the LED off.
            if (this.switchLedValues == null || !this.switchLedValues.TryGetValue(newValue, out ledValue))
            {
                ledValue = LedValueEventArgs.Off;
            }

            // The lock guards activeEnumValue against SelectNextEnumEntry, which reads it on the
            // input path.
            lock (this.syncRoot)
            {
                this.activeEnumValue = newValue;
            }

            // SetLedValue forwards only in LedFollowsFunction mode, so in press mode this call
            // changes nothing.
            this.enumSwitchFunction.SetLedValue(ledValue);
        }

        /// <summary>
        /// Moves to the next enum value and writes it to the
        /// This could trigger an event which then sends the new value via the timer
        /// </summary>
        /// <param name="originatingSurfaceId"> The originating surface Id. </param>
        protected void SelectNextEnumEntry(short originatingSurfaceId)
        {
            TEnum enumEntry;
            lock (this.syncRoot)
            {
                // The active value can lie outside a restricted list, for example before the first
                // display or after a change made elsewhere; the cycle then restarts at the first
                // entry.
                switch (this.enumValues.Contains(this.activeEnumValue))
                {
                    case true:
                        // Wraps to the start: with 3 values and the active one at index 2, the
                        // next index is (2 + 1) % 3 = 0.
                        int index = (this.enumValues.IndexOf(this.activeEnumValue) + 1) % this.enumValues.Count;
                        enumEntry = this.enumValues.ElementAt(index);
                        break;

                    default:
                        // First() throws on an empty list, so the value list must hold at least
                        // one entry.
                        enumEntry = this.enumValues.First();
                        break;
                }
            }

            // The send happens outside the lock, so a display callback raised by it cannot contend
            // for syncRoot.
            this.SelectEnumEntry(enumEntry, originatingSurfaceId);
        }

        /// <summary>
        /// Performs select instruction to the enum control.
        /// </summary>
        /// <param name="enumEntry"> The value to select. </param>
        /// <param name="originatingSurfaceId"> The ID of the surface requesting change. </param>
        protected void SelectEnumEntry(TEnum enumEntry, short originatingSurfaceId)
        {
            this.enumControl.SetEnumValue(enumEntry, originatingSurfaceId);
        }

        /// <summary>
        /// This informs assigner what to do when each bank set is prepared.
        /// It sets all the initial values and oled info etc.
        /// </summary>
        /// <param name="e"> Event args containing prepare information for this bank set. </param>
        private void PrepareSwitchFunction(PrepareEventArgs e)
        {
            // Output validity is always passed on, and input validity only for writable functions,
            // so a display only switch keeps its own input validity.
            HelperFunctions.PassOnPrepareData(e, this.enumSwitchFunction, this.generateLegends, this.generateColour, true, this.isWritableFunction);
        }

        /// <summary>
        /// Returns the history list of enum values for each 'enumToSwitch' object with
        /// the specified control name, adding a default list of values based on new Enum type
        /// if null.
        /// </summary>
        /// <param name="key"> Name of control </param>
        /// <returns> Collection of enum values </returns>
        private static List<TEnum> GetHistory(TEnum key)
        {
            lock (history)
            {
                // The list is shared by every instance of this TEnum, and the caller receives it
                // unlocked.
                if (EnumToSwitch<TEnum>.history.TryGetValue(key, out List<TEnum> returnValue))
                {
                    return returnValue;
                }

                // A new history starts holding only its key value.
                List<TEnum> values = new List<TEnum> { key };
                EnumToSwitch<TEnum>.history.Add(key, values);
                return values;
            }
        }

        /// <summary>
        /// Returns the LED values for each 'enumToSwitch' object with
        /// the specified control name, adding a default 'this enum values are On' set if null.
        /// </summary>
        /// <param name="key"> The key (name of control). </param>
        /// <returns> Dictionary of enum values and LED colours. </returns>
        private static Dictionary<TEnum, LedValueEventArgs> GetLedValues(TEnum key)
        {
            lock (ledValues)
            {
                if (EnumToSwitch<TEnum>.ledValues.TryGetValue(key, out Dictionary<TEnum, LedValueEventArgs> returnValue))
                {
                    return returnValue;
                }

                // A new entry marks only the key value as On.
                var values = new Dictionary<TEnum, LedValueEventArgs>
                                   {
                                       { key, LedValueEventArgs.On }
                                   };
                EnumToSwitch<TEnum>.ledValues.Add(key, values);
                return values;
            }
        }

        /// <summary>
        /// Filter for only 'on' values
        /// </summary>
        /// <param name="value"> the enum value </param>
        /// <returns> boolean result </returns>
        private bool IsOnValue(TEnum value)
        {
            // Requires a non-null map; a value counts as on when its LED status is anything other
            // than Off.
            return this.switchLedValues != null && this.switchLedValues.ContainsKey(value) && this.switchLedValues[value].LedStatus != LedStatus.Off;
        }

        /// <summary>
        /// Filter for only 'off' and not defined values
        /// </summary>
        /// <param name="value"> the enum value </param>
        /// <returns> boolean result </returns>
        private bool IsOffOrUndefinedValue(TEnum value)
        {
            // Also requires a non-null map; a value absent from the map counts as off.
            return this.switchLedValues != null && ((this.switchLedValues.ContainsKey(value) && this.switchLedValues[value].LedStatus == LedStatus.Off) || !this.switchLedValues.ContainsKey(value));
        }

        /// <summary>
        /// Function on control that shows the enum which we will toggle through with the switch.
        /// </summary>
        /// <typeparam name="TConEnum"> Generic Enum type </typeparam>
        protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
        {
            /// <summary>
            /// The EnumToSwitch object to which this object is attached.
            /// </summary>
            private readonly EnumToSwitch<TConEnum> enumToSwitch;

            /// <summary>
            /// Initialises a new instance of the <see cref="EnumControl{TConEnum}"/> class.
            /// </summary>
            /// <param name="controlName"> Name of control to generate </param>
            /// <param name="controlRegularity"> Regularity of the control to create </param>
            /// <param name="controlRegular"> Regular of the control to create </param>
            /// <param name="controlIndex"> Index of the control to create </param>
            /// <param name="adaptor"> Reference to EnumToSwitch object to which this object is attached </param>
            public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, EnumToSwitch<TConEnum> adaptor)
                : base(controlName, controlRegularity, controlRegular, controlIndex)
            {
                this.enumToSwitch = adaptor;
            }

            /// <summary>
            /// Called by assigner when this function is required to display. Passes the values to
            /// the ‘?'s’ behind each legend.
            /// </summary>
            /// <param name="e"> Event arguments containing value information to be displayed. </param>
            public override void Display(ValueEventArgs e)
            {
                // Any other argument type is traced and ignored, leaving the stored value and the
                // LED unchanged.
                if (!(e is EnumValueEventArgs<TConEnum> enumValueEventArgs))
                {
                    EnumToSwitchTrace.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnumToSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(EnumValueEventArgs<TConEnum>));
                    return;
                }

                this.enumToSwitch.EnumValueChanged(enumValueEventArgs.EnumValue);
            }

            /// <summary>
            /// Called when the prepare signal is received from assigner.
            /// This informs everything what to do when each bank is prepared.
            /// It sets all the initial values and oled info etc.
            /// </summary>
            /// <param name="e">Event args containing prepare information</param>
            public override void Prepare(PrepareEventArgs e)
            {
                this.enumToSwitch.PrepareSwitchFunction(e);
            }

            /// <summary>
            /// Performs process to set value on target enum control as send over the network.
            /// </summary>
            /// <param name="newValue"> The new value. </param>
            /// <param name="originatingSurfaceId"> ID of originating surface. </param>
            public void SetEnumValue(TConEnum newValue, short originatingSurfaceId)
            {
                // This sends the value to the assigned enum function; the stored value changes
                // only when Display later reports it.
                this.Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
            }
        }

        /// <summary>
        /// Function on Surface that selects the next enum value?
        /// </summary>
        /// <typeparam name="TFuncEnum"> Generic Enum type </typeparam>
        protected class EnumSwitchFunction<TFuncEnum> : AssignerFunction where TFuncEnum : struct
        {
            /// <summary>
            /// You can only set a short legend of 4 characters
            /// </summary>
            public const int ShortLegendLength = 4;

            /// <summary>
            /// The EnumToSwitch object to which this object is attached.
            /// </summary>
            private readonly EnumToSwitch<TFuncEnum> enumToSwitch;

            /// <summary>
            /// The LedMode determines how the LED follows when a function is pressed (LedFollowsPress) or via Control (LedFollowsFunction).
            /// </summary>
            private readonly LedMode ledMode;

            /// <summary>
            /// Initialise a new instance of the <see cref="EnumSwitchFunction{TFuncEnum}"></see> class.
            /// </summary>
            /// <param name="functionToCreateName"> The name of the function to create. </param>
            /// <param name="functionToCreateRegularity"> Regularity of the function to create </param>
            /// <param name="functionToCreateRegular"> Regular of the function to create </param>
            /// <param name="functionToCreateIndex"> Index of the function to create</param>
            /// <param name="ledMode">LedFollowsPress or LedFollowsFunction</param>
            /// <param name="adaptor">The EnumToSwitch object we are working with</param>
            /// <param name="legends">An array of exactly four legends on the OLED display</param>
            /// <param name="baseColour">The base colour of the LED</param>
            public EnumSwitchFunction(string functionToCreateName, AssignerRegularity functionToCreateRegularity, int functionToCreateRegular, int functionToCreateIndex, LedMode ledMode, EnumToSwitch<TFuncEnum> adaptor, string[] legends, LedColourType baseColour)
                : base(functionToCreateName, functionToCreateRegularity, functionToCreateRegular, functionToCreateIndex, DisplayAs.DisplayAsSwitch, LedValueEventArgs.Off, InputValidity.InputValid, OutputValidity.OutputValid, DisplayUnits.DisplayUnitsUnknown, baseColour, true)
            {
                this.enumToSwitch = adaptor;
                this.ledMode = ledMode;

                // In generated-legend mode this is the placeholder array, which prepare data
                // replaces later.
                this.AddLegends(legends);
            }

            /// <summary>
            /// This function is called by assigner when assigner receives a press of the assigner
            /// switch - the press of switch with LED - or an assigner bank switch.
            /// </summary>
            /// <param name="e"> A reference to the ‘value’ which contains the values passed in.</param>
            protected internal override void Input(ValueEventArgs e)
            {
                // Non-switch input is traced and dropped.
                if (!(e is SwitchValueEventArgs switchValueEventArgs))
                {
                    EnumToSwitchTrace.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnumToSwich.Function.Input() called, but value isn't SwitchValueEventArgs");
                    return;
                }

                short originatingSurfaceID = switchValueEventArgs.SurfaceId;

                switch (switchValueEventArgs.SwitchValue)
                {
                    case SwitchEventType.Press:
                        // Exactly On steps to the next value; in press mode the LED lights
                        // regardless of the value selected.
                        this.enumToSwitch.SelectNextEnumEntry(originatingSurfaceID);
                        if (this.ledMode == LedMode.LedFollowsPress)
                        {
                            this.SendToDisplays(LedValueEventArgs.On);
                        }

                        break;

                    case SwitchEventType.Release:
                        if (this.ledMode == LedMode.LedFollowsPress)
                        {
                            // Exactly Off selects nothing and only clears the LED in press mode.
                            this.SendToDisplays(LedValueEventArgs.Off);
                        }

                        break;

                    case SwitchEventType.On:
                        // Plain On and Off jump to fixed values; without a resolved value the
                        // press is ignored.
                        TFuncEnum? switchOnValue = this.enumToSwitch.GetSwitchOnValue();
                        if (switchOnValue != null)
                        {
                            this.enumToSwitch.SelectEnumEntry((TFuncEnum)switchOnValue, originatingSurfaceID);
                        }

                        break;

                    case SwitchEventType.Off:
                        TFuncEnum? switchOffValue = this.enumToSwitch.GetSwitchOffValue();
                        if (switchOffValue != null)
                        {
                            this.enumToSwitch.SelectEnumEntry((TFuncEnum)switchOffValue, originatingSurfaceID);
                        }

                        break;
                }
            }

            /// <summary>
            /// The function which sets the state of the led on the control that hosts the switch function.
            /// This is triggered by a change in enum value on another control that has the ledMode of LedFollowsFuction
            /// </summary>
            /// <param name="ledValue"> The values from the event args </param>
            public void SetLedValue(LedValueEventArgs ledValue)
            {
                // In LedFollowsPress mode the LED is driven only by Input, so enum changes must
                // not overwrite it.
                if (this.ledMode == LedMode.LedFollowsFunction)
                {
                    this.SendToDisplays(ledValue);
                }
            }
        }

        /// <summary>
        /// Enum to control if the Led should follow just when the function is pressed, or be dependent on external control.
        /// </summary>
        protected enum LedMode
        {
            /// <summary>LED follows is pressesd, only indicates that it is operative, for example.</summary>
            LedFollowsPress,

            /// <summary>LED follows via external control.</summary>
            LedFollowsFunction,
        }
    }
}
