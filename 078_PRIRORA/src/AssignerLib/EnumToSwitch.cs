using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using JetBrains.Annotations;

namespace PRIRORA.AssignerLib {
	/// <summary>
	/// Class to map an enumeration value to a switch function, including stepping through the values or getting a specific value
	/// For switches with on/off legends we only offer to convert to enum if there is a single on and a single off value
	/// it is possible to configure an actual on or off enum value but it is a bit contorted
	/// Assuming we do not want to assign an on/off value we can make a 4 position switch of which two are on and two are off for
	/// example. Overall rule is only use on/off where you want to adjust on/off but don't audibly or visibly change the value of
	/// the enum.
	/// 
	/// The FunctionId is of an enum. initialise by giving the id of the enum and passing names of the two functions that this helper
	/// class should create, one for the enum and one for the switch. Optionally pass a set of legends for the switch, a set of
	/// values for the enum, a mapping from value to Led, and an indication of what you want the switch to do first time someone 
	/// presses it. Pass the switch on and off values for the enum only if you wish the helper to create compound switches such 
	/// as short press/long press and do something with the enum.
	/// </summary>
	public class EnumToSwitch<TEnum> where TEnum : struct
	{
		// ReSharper disable once StaticMemberInGenericType
		private static readonly string[] DefaultLegends = { "----" };
		/// <summary>
		/// Created once in the constructor and never reassigned.
		/// </summary>
		[CanBeNull] readonly EnumToSwitch<TEnum>.EnumControl<TEnum> enumControl;
		readonly EnumToSwitch<TEnum>.EnumSwitchFunction<TEnum> enumSwitchFunction;
		/// <summary>
		/// Defaults to every value of TEnum in declaration order; SelectNextEnumEntry cycles
		/// through it in this order.
		/// </summary>
		readonly List<TEnum> valueList;	// never null
		readonly Dictionary<TEnum, LedValueEventArgs> ledValues; // may be null;

		TEnum currentValue;
		readonly object valueLock = new object();
		readonly bool ownsLegends;	// if we own legends and cannot forward them to led switch
		readonly bool ownsBaseColour;	// if we own the base colour and must do it explicitly
		[CanBeNull] TEnum? onValue;	// this is the value which is switched on if not null
		[CanBeNull] TEnum? offValue;	// this is the value which is switched off if not null
	    // if we are a single state switch we need to do the work of establishing in and out values
		bool onValuePending;
		bool offValuePending;

		public EnumToSwitch(string enumFunctionName, 								// the enum function name
							AssignerRegularity enumFunctionRegularity, 				// its function space qualifier
							int enumFunctionRegular, 								// its qualifying regular
							int enumFunctionIndex, 									// its array index
							string switchFunctionName,								// the switch function name
							string[] switchFunctionLegends = null,					// the switch legends, if null use defaults from enum names
							List<TEnum> enumValues = null, 							// the enum values, if null use defaults (all the enum values
							Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,	// the led states for the chosen switches, if null, off
                            AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.LocationNotSpecified,	// if we are defining assigner function, its location, else default
                            LedColourType? switchFunctionBaseColour = null,			 // colour for compound switch, else default
						  TEnum? switchOnValue = null,								// on value for compound switch, else default
						  TEnum? switchOffValue = null,								// off value for compound switch, else default
						  bool allowSwitchOnOff = true) :							// set false to disallow on or off controls
		  this(new FunctionId(enumFunctionName, enumFunctionRegularity, enumFunctionRegular, enumFunctionIndex),
			  switchFunctionName,
			  switchFunctionLegends,
			  enumValues,
			  switchLedValues,
			  enumFunctionLocation,
			  switchFunctionBaseColour,
			  switchOnValue,
			  switchOffValue,
			  allowSwitchOnOff)
		{}


		public EnumToSwitch(FunctionId enumFunctionId, 								// the enum function id
							string switchFunctionName,								// the switch function name
							string[] switchFunctionLegends = null,					// the switch legends, if null use defaults from enum names
							List<TEnum> enumValues = null, 							// the enum values, if null use defaults (all the enum values
							Dictionary<TEnum, LedValueEventArgs> switchLedValues = null,	// the led states for the chosen switches, if null, off
                            AssignerFunctionLocation enumFunctionLocation = AssignerFunctionLocation.LocationNotSpecified,	// if we are defining assigner function, its location, else default
                            LedColourType? switchFunctionBaseColour = null,			 // colour for compound switch, else default
						  TEnum? switchOnValue = null,								// on value for compound switch, else default
						  TEnum? switchOffValue = null,								// off value for compound switch, else default
						  bool allowSwitchOnOff = true)								// set false to disallow on or off controls
		{
			ledValues = switchLedValues;
			// An empty list passed in makes SelectNextEnumEntry throw on First(), so callers must
			// supply at least one value.
			valueList = enumValues ?? new List<TEnum>(System.Enum.GetValues(typeof(TEnum)).Cast<TEnum>());

			// With on/off disallowed, explicit values are dropped and the pending flags end up
			// false, so SwitchOn and SwitchOff do nothing.
			switchOnValue = allowSwitchOnOff ? switchOnValue : null;
			switchOffValue = allowSwitchOnOff ? switchOffValue : null;


			onValue = switchOnValue;
			offValue = switchOffValue;
			onValuePending = !onValue.HasValue && allowSwitchOnOff;
			offValuePending = !offValue.HasValue && allowSwitchOnOff;


			var switchControlName = switchFunctionName + "EnumToSwitchControl";
			enumControl = new EnumControl<TEnum>(switchControlName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, this);
								// the control whether or not we are controlling actual values
			ownsLegends = switchFunctionLegends == null;
			var legends = switchFunctionLegends ?? DefaultLegends;
			ownsBaseColour = !switchFunctionBaseColour.HasValue;
			// Without an LED map the LED lights only while pressed; with one it shows the state
			// mapped to the current enum value.
			LedMode ledMode = switchLedValues == null ? LedMode.LedFollowsPress : LedMode.LedFollowsFunction;
			enumSwitchFunction = new EnumSwitchFunction<TEnum>(switchFunctionName, enumFunctionId.Regularity, enumFunctionId.Regular, enumFunctionId.Index, ledMode, this, legends, // the legend values to use are the ones supplied by user or we provide some
				switchFunctionBaseColour ?? LedColourType.LedOff	// base colour, which has to be set regardless of whether colour follows value, because the base colour is a sort of last resort
			);
			// The control is assigned last, after both inner objects exist, because assignment may
			// lead to Prepare or Display calls that use them.
			Assigner.TheAssigner.AssignById(enumControl, enumFunctionId, enumFunctionLocation);	// create the function if it doesn't exist already

		}


		// ================================================= ACCESSORS AND MUTATORS =======================================================

		/// <summary>
		/// Get our EnumSwitch assigner function so it can be linked to something.
		/// </summary>
		[PublicAPI]
		public AssignerFunction SwitchAssignerFunction { get { return enumSwitchFunction; } }

		// ================================================== HELPERS - IMPLEMENTATIONS===================================================

		// called when an object is freed to remove anything we created that we were reliant on
		void Unregister()
		{
		}

		/// <summary>
		/// Find, or at least guess, the first enum range value that will switch us on
		/// </summary>
		[CanBeNull] TEnum? FindOnValue()
		{
			TEnum? result = null;
			var candidates = valueList.Where(i => IsOnValue(i)).ToArray();
			// Only a unique candidate counts; with zero or several lit values, SwitchOn has no
			// effect.
			if (candidates.Length == 1) {
				result = candidates[0];
			}
			return result;
		}


		/// <summary>
		/// Find, or at least guess, the first enum range value that will cancel us
		/// </summary>
		[CanBeNull] TEnum? FindOffValue()
		{
			TEnum? result = null;
			var candidates = valueList.Where(i => IsOffValue(i)).ToArray();
			// Same rule as FindOnValue: exactly one unlit or unmapped value, otherwise null.
			if (candidates.Length == 1) {
				result = candidates[0];
			}
			return result;
		}


		// Called by the switch, but controlled by the enum control.
		// Let the enum set the actual value, that means the switch stays in sync and for example the value can be changed by
		// the enum control being used by another switch
		protected virtual void EnumValueChanged(TEnum newValue)
		{
			LedValueEventArgs ledToSend;
			// Values missing from the LED map, or a null map, show Off.
			if (ledValues != null && ledValues.TryGetValue(newValue, out ledToSend)) {
			} else {
				ledToSend = LedValueEventArgs.Off;		// default
			}
			// The lock covers only the stored value; the LED is sent outside it.
			lock (valueLock) {		// so that we can be sure we're updating fully.  
				currentValue = newValue;
			}
			enumSwitchFunction.SetLedValue(ledToSend);
		}

		// Selects the next enum entry, called by switch in Input() function
		protected void SelectNextEnumEntry(short originatingSurfaceId)
		{
			TEnum actualValueToSelect;
			lock (valueLock) {	// synchronise snapshot of current value - EnumValueChanged will update neatly
				// A current value that is not in the list, such as the default before any update,
				// restarts the cycle at the first entry.
				if (!valueList.Contains(currentValue)) {
					// select first one
					actualValueToSelect = valueList.First();		// will be at least one element because user enforced
				} else {
					int indexOfCurrentValue = valueList.IndexOf(currentValue);
					// Wraps around, e.g. with 3 values and the current at index 2, the next is (2
					// + 1) % 3 = 0.
					int indexOfNext = (indexOfCurrentValue + 1) % valueList.Count;
					actualValueToSelect = valueList.ElementAt(indexOfNext);	// absolutely will be at least one element because if there weren't we wouldn't get this far
				}
			}
			// The value is not stored here; it round-trips through the enum control and comes back
			// via Display and EnumValueChanged, keeping every switch on that control in step.
			SelectEnumEntry(actualValueToSelect, originatingSurfaceId);
		}

		// Puts the enum into a value from the enum list, called by any function to force the enum control to switch, and be reflected on all switched
		protected void SelectEnumEntry(TEnum enumEntry, short originatingSurfaceId)
		{
			enumControl.SetEnumValue(enumEntry, originatingSurfaceId);
		}


		/// <summary>
		/// Prepare asked us to pass info to the switch
		/// </summary>
		void PassOnPrepare(PrepareEventArgs e)
		{
			HelperFunctions.PassOnPrepareData(
				e, enumSwitchFunction,
				passOnLegends: ownsLegends, passOnBaseColour: ownsBaseColour, passOnOutputValidity: true, passOnInputValidity: true
			);
		}

		// ================================================== EXTERNAL PUBLIC ACCESSORS ==============================================

		[CanBeNull] public TEnum? GetSwitchOnValue() {
			// Not locked; two threads may both run the search, which yields the same result for an
			// unchanged list.
			if (onValuePending) {
				onValue = FindOnValue();
				onValuePending = false;
			}
			return onValue;
		}

		[CanBeNull] public TEnum? GetSwitchOffValue() {
			if (offValuePending) {
				offValue = FindOffValue();
				offValuePending = false;
			}
			return offValue;
		}

		// -------- PRIVATE IMPLEMENTATION FUNCTIONS ------------

		bool IsOnValue(TEnum value) {
			// Needs an LED map; without one no value is on, so SwitchOn does nothing.
			return ledValues != null && ledValues.ContainsKey(value) && ledValues[value].LedStatus != LedStatus.LedOff;
		}

		bool IsOffValue(TEnum value) {
			// An unmapped value counts as off, but only when a map exists at all.
			return ledValues != null && (ledValues.ContainsKey(value) && ledValues[value].LedStatus == LedStatus.LedOff || !ledValues.ContainsKey(value));
		}

		// ============================================== INNER CLASS OUTPUT ======================================================================
		/// <summary>
		/// Enum control. Many of these will be created with a parameterised type
		/// </summary>
		protected class EnumControl<TConEnum> : AssignerControl where TConEnum : struct
		{
		    readonly EnumToSwitch<TConEnum> owner;

		    public EnumControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, EnumToSwitch<TConEnum> adaptor)
                    : base(controlName, controlRegularity, controlRegular, controlIndex) {
				owner = adaptor;
			}

		    void Unregister() {
		    }

		    // ====================================== PRIVATE ENUM VALUE INTERFACE FROM CONTROL ============================================

		    /// <summary>
		    /// Called from switch when the enum is changed
		    /// </summary>
		    public override void Display(ValueEventArgs e) {
		        // Anything other than an enum value of this type is traced and ignored.
		        var ourValue = e as EnumValueEventArgs<TConEnum>;
		        if (ourValue == null) {
		            PRIRORA.Assigner.EnumToSwitchTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumToSwitch.Control Display() called but ValueEventArgs ({0}) isn't correct type ({1})",
		                e.GetType(), typeof (EnumValueEventArgs<TConEnum>));
		            return;
		        }
		        owner.EnumValueChanged(ourValue.EnumValue);
		    }

		    /// <summary>
		    /// Called by prepare of the switch before we will hear from it or have our display function called
		    /// </summary>
		    public override void Prepare(PrepareEventArgs e) {
		        owner.PassOnPrepare(e);
		    }

		    // ================================================= EXTERNAL ENUM VALUE INTERFACE ==========================================

		    public void SetEnumValue(TConEnum newValue, short originatingSurfaceId) {
		        Send(new EnumValueEventArgs<TConEnum>(newValue, originatingSurfaceId));
		    }
		}

		// ------------------ INNER CLASS SWITCH ----------------------------------

		/// <summary>
		/// The enum switch function inner class to protect escape of the generic type
		/// </summary>
		protected class EnumSwitchFunction<TFuncEnum> : AssignerFunction where TFuncEnum : struct
		{
			public const int ShortLegendLength = 4;
			readonly EnumToSwitch<TFuncEnum> owner;
            readonly EnumToSwitch<TEnum>.LedMode ledMode;
            public EnumSwitchFunction(
				string functionToCreateName,
				AssignerRegularity functionToCreateRegularity,
				int functionToCreateRegular,
				int functionToCreateIndex,
				LedMode ledMode,
				EnumToSwitch<TFuncEnum> adaptor,
				string[] legends,
				LedColourType baseColour)
				: base(
					functionToCreateName,
					functionToCreateRegularity,
					functionToCreateRegular,
					functionToCreateIndex,
					DisplayAs.DisplayAsLed,
					LedValueEventArgs.Off,
					InputValidity.InputBoolean,
					OutputValidity.OutputBoolean,
					DisplayUnits.DisplayNoUnits,
					baseColour,
					true) {
					this.owner = adaptor;
					this.ledMode = ledMode;
					AddLegends(legends);
			}

			void Unregister() {
			}

			protected internal override void Input(ValueEventArgs e) {
				var ourValue = e as SwitchValueEventArgs;
				if (ourValue == null) {
					PRIRORA.Assigner.EnumToSwitchTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumToSwich.Function.Input() called, but value isn't SwitchValueEventArgs");
					return;
				}
				short surfaceId = ourValue.SurfaceId;
				var whichEvent = ourValue.SwitchValue;
				switch (whichEvent) {
					case SwitchEventType.SwitchPressed:
						// The enum change feeds back to the LED through EnumValueChanged; in press
						// mode that path sends nothing and the LED is driven from here instead.
						owner.SelectNextEnumEntry(surfaceId);	// SwitchValueChanged will update the LED states (and so will create feedback) if that happens in response
						if (ledMode == LedMode.LedFollowsPress) {
							SendToDisplays(LedValueEventArgs.On);
						}
						break;
					case SwitchEventType.SwitchReleased: {
							if (ledMode == LedMode.LedFollowsPress) {
								SendToDisplays(LedValueEventArgs.Off);
							}
						}
						break;
					case SwitchEventType.SwitchOn: {
							// we can put the switch into a certain value if there's a single on, note this updates the switch LED (through EnumValueChanged())
							var switchOnValue = owner.GetSwitchOnValue();
							if (switchOnValue != null) {
								owner.SelectEnumEntry(switchOnValue.Value, surfaceId);
							}
						}
						break;
					case SwitchEventType.SwitchOff: {
							var switchOffValue = owner.GetSwitchOffValue();
							if (switchOffValue != null) {
								owner.SelectEnumEntry(switchOffValue.Value, surfaceId);
							}
						}
						break;
					default:
						// Other switch events are ignored.
						return;	// ignore all other values
				}
			}


			/// <summary>
			/// Called from the Led Switch
			/// Note that we do not require our function driving actual values to prepare before the switch asks us this question.
			/// It is extremely likely, though, that we wil already have prepared, because the htinetrpolator control will have
			/// told us what the range of the two functions it is interpolating. Both values have to be the same because a
			/// switch's output is BooleanEvent while the enum control is EnumEvent
			/// </summary>
			/// <param name="ledValue">what we should be displayed as</param>
			public void SetLedValue(LedValueEventArgs ledValue) {
				// In press mode the LED is driven by press and release in Input, so value changes
				// do not touch it.
				if (ledMode == LedMode.LedFollowsFunction) {
					SendToDisplays(ledValue);
				}
			}
		}

		protected enum LedMode {
			LedFollowsPress,	// we are a threeway-ish switch and we send led values based on what switch we see
			LedFollowsFunction	// we are a normal switch and will follow whole switch function set
		}
	}
}
