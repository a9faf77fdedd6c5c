using PRIRORA.Severity;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
	/// <summary>
	/// a switch has as input either a switch event OR a bool
	/// and as a ungrouped input gives a boolean value indicating if it is on or off
	/// as an output can be configured to give a status as the display value
	/// and can also be configured to give various colors for each of these values
	/// 
	/// RAW INPUTS ARE INTERPRETED AS FOLLOWS:
	/// SwitchValueEventArgs.Off        off
	/// SwitchValueEventArgs.On         on
	/// SwitchValueEventArgs.Press      if current off go on,  if current on go off
	/// BoolValueEventArgs.False        off
	/// BoolValueEventArgs.True         on
	/// * currentUngroupedVal possibly a BoolValueEiventArgs & linkedRawInputVal a SwitchValueEventArgs
	/// 
	/// DISPLAY OUTPUT:
	/// there are 3 output LED options for the button:
	/// ----------------     ----------------------      -------------------- 
	/// ON state             when off state, but caused by only part of an ignore 		OFF state           
	/// ----------------     ----------------------      --------------------
	/// LedStatus            LedStatus                   LedStatus
	/// BaseColor            BaseColor                   BaseColor
	/// AltColor             AltColor                    AltColor
	/// ----------------     ----------------------      --------------------
	/// </summary>
	public class SwitchGenericAssignerFunction : GenericAssignerFunction
	{
		/// <summary>
		/// Class used to express an led appearance
		/// </summary>
		public class LedValue
		{
			private readonly LedStatus m_LedStatus;
			private readonly LedColourType m_MainColour;
			private readonly LedColourType m_AltColour;

			public LedValue(LedStatus ledStatus, LedColourType mainColour = LedColourType.NotSet, LedColourType altColour = LedColourType.NotSet)
			{
				this.m_LedStatus = ledStatus;
				this.m_MainColour = mainColour;
				this.m_AltColour = altColour;
			}

			/// <summary>
			/// Get the LedStatus associated with this LedValue 
			/// </summary>
			public LedStatus LedStatus
			{
				get
				{
					return m_LedStatus;
				}
			}

			/// <summary>
			/// Get the LedColourType associated with this LedValue 
			/// </summary>
			public LedColourType MainColour
			{
				get
				{
					return m_MainColour;
				}
			}

			/// <summary>
			/// Get the LedColourType associated with this LedValue 
			/// </summary>
			public LedColourType AltColour
			{
				get
				{
					return m_AltColour;
				}
			}
		}

		/// <summary>
		/// Not readonly: SetLedStates replaces these at run time.
		/// </summary>
		private SwitchGenericAssignerFunction.LedValue m_onLedValue;
		private SwitchGenericAssignerFunction.LedValue m_offLedValue;
		private SwitchGenericAssignerFunction.LedValue m_onDueToGroupLedValue;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("SwitchGenericAssignerFunction");

		/// <summary>
		/// Constructor 
		/// </summary>
		public SwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
			: base(functionId, DisplayAs.DisplayAsSwitch, legends, genFunc)
		{
			this.m_onLedValue = s_defaultOnLedValue;
			this.m_offLedValue = s_defaultOffLedValue;
			this.m_onDueToGroupLedValue = s_defaultOnDueToGroupValue;
		}

		public SwitchGenericAssignerFunction(string name, PRIRORA.NetworkTypes.AssignerRegularity regularity, int regular, int index, string[] legends, GenericFunction genFunc)
			: this(new FunctionId(name, regularity, regular, index), legends, genFunc)
		{ }
		
		/// <summary>
		/// The on-due-to-group default is Unknown, which ConvertToOutput reads as "not set" and
		/// falls back to the on value.
		/// </summary>
		protected static readonly LedValue s_defaultOnLedValue = new LedValue(LedStatus.On);
		protected static readonly LedValue s_defaultOffLedValue = new LedValue(LedStatus.Off);
		protected static readonly LedValue s_defaultOnDueToGroupValue = new LedValue(LedStatus.NotSet);

		/// <summary>
		/// The Led value represented when the switch state is ON
		/// </summary>
		public static LedValue DefaultOnLedValue
		{
			get
			{
				return s_defaultOnLedValue;
			}
		}

		/// <summary>
		/// The Led value represented when the switch state is OFF (with no overridding ON due to group)
		/// </summary>
		public static LedValue DefaultOffLedValue
		{
			get
			{
				return s_defaultOffLedValue;
			}
		}

		/// <summary>
		/// The Led value represented when the switch state is OFF but there is a switch group containing this switch that is used to illuminate the LED
		/// </summary>
		public static LedValue DefaultOnDueToGroupLedValue
		{
			get
			{
				return s_defaultOnDueToGroupValue;
			}
		}

		/// <summary>
		/// Setter for all of the switch states - pass null for any value to not change that value
		/// Use this function to change the illumination of the switch based on application state
		/// </summary>
		public void SetLedStates(LedValue onLedValue = null, LedValue offLedValue = null, LedValue onDueToGroupLedValue = null)
		{
			// Unknown is refused for on and off because ConvertToOutput has no fallback for them;
			// on-due-to-group may be Unknown to mean "use the on value".
			PriroraAssert.Assert(onLedValue == null || onLedValue.LedStatus != LedStatus.NotSet, "SwitchGenericAssignerFunction.SetLedStates passed invalid onLedValue");
			PriroraAssert.Assert(offLedValue == null || offLedValue.LedStatus != LedStatus.NotSet, "SwitchGenericAssignerFunction.SetLedStates passed invalid offLedValue");

			if (onLedValue != null)
			{
				this.m_onLedValue = onLedValue;
			}

			if (offLedValue != null)
			{
				this.m_offLedValue = offLedValue;
			}

			if (onDueToGroupLedValue != null)
			{
				this.m_onDueToGroupLedValue = onDueToGroupLedValue;
			}

			// The LED change is shown at once rather than waiting for the next value change.
			CallUpdateDisplay();
		}

		/// <summary>
		/// interpret the input from the function to figure out what to us from here out
		/// used BEFORE parent/linked functions have resolved their actions
		/// currentDisplayValue and currentUngroupedValue reflect the current function state but may be optimized as ignored input
		/// </summary>
		public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal,
			out bool ignoreAction)
		{
			trace.TraceEvent(TraceEventType.Verbose, 0, "processing an input {0} current is {1}, {2}",
				linkedRawInputVal, currentDisplayValue, currentUngroupedValue);

			ignoreAction = false;
			bool boolVal;

			//get the value we were sent - send it back in a releavant format
			BoolValueEventArgs currentValue = currentUngroupedValue as BoolValueEventArgs;
			PriroraAssert.Assert(currentValue != null, "SwitchGenericAssignerFunction.AssignerAction: currentUngroupedValue is invalid type");

			if (linkedRawInputVal is SwitchValueEventArgs)
			{
				SwitchValueEventArgs switchVal = (SwitchValueEventArgs)linkedRawInputVal;
				//use switch event values
				if (switchVal.SwitchValue == SwitchEventType.Press)
				{
					// Toggle flips the current ungrouped value, not the display value.
					boolVal = (currentValue.BoolValue == false) ? true : false;
				}
				else if (switchVal.SwitchValue == SwitchEventType.On)
				{
					boolVal = true;
				}
				else if (switchVal.SwitchValue == SwitchEventType.Off)
				{
					boolVal = false;
				}
				else
				{
					// Any other switch event is ignored; the false value returned is not acted on.
					boolVal = false;
					ignoreAction = true;
				}
			}
			else if (linkedRawInputVal is BoolValueEventArgs)
			{//use boolevent values
				BoolValueEventArgs boolBoolValue = (BoolValueEventArgs)linkedRawInputVal;
				boolVal = boolBoolValue.BoolValue;
			}
			else
			{//invalid
				// Unknown input types are logged and ignored rather than thrown.
				trace.TraceEvent(TraceEventType.Error, 0, "SwitchGenericAssignerFunction {0} passed value of type {1}", Name, linkedRawInputVal.GetType());
				boolVal = false;
				ignoreAction = true;
			}

			return BoolValueEventArgs.GetBoolValueEventArgs(boolVal);
		}

		/// <summary>
		/// Take the outputs from the assigner function and return what we want (decided by the final pos function) - this is only ever 
		/// run by the last function in the execution chain (the "pos" function)
		/// currentDisplayVal is the values the function currently has as display,
		/// currentUngroupedVal is the raw value the function holds ignoring any checkGroups
		/// currentVal is the current value of the parrent/output function 
		/// returns the value the function actually wants shown
		/// </summary>
		public override ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
		{
			//calc display value differs from actual value
			bool displayVal = (currentDisplayVal as BoolValueEventArgs).BoolValue;
			bool actualValue = (currentUngroupedVal as BoolValueEventArgs).BoolValue;

			SwitchGenericAssignerFunction.LedValue displayValue;
			// Display off always wins, whatever the ungrouped value.
			if (false == displayVal)
			{//disp false we are always off
				displayValue = m_offLedValue;
			}
			else if (false == actualValue)
			{//display true and un-filtered false so we are either off or on due to CheckGroups
				// Display on while ungrouped is off means a group holds the switch on.
				displayValue = ((m_onDueToGroupLedValue.LedStatus != LedStatus.NotSet) ? m_onDueToGroupLedValue : m_onLedValue);
			}
			else
			{//display and unfiltered values are true
				displayValue = m_onLedValue;
			}

			return LedValueEventArgs.Create(displayValue.LedStatus, displayValue.MainColour, displayValue.AltColour);
		}

		/// <summary>
		/// Given the prevDispVal, newDispVal and rawInputValue a function must be able to return what value of its input function it expects
		/// to see if passed into it
		/// </summary>
		protected override ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue, ValueEventArgs rawInputValue)
		{
			bool val;
			//short cut - if a switch value is sent just return it
			SwitchValueEventArgs incoming = rawInputValue as SwitchValueEventArgs;
			// Only explicit On or Off pass straight through; Toggle and bools use the state after
			// the change.
			if (null != incoming && (SwitchValueEventArgs.On == incoming || SwitchValueEventArgs.Off == incoming))
			{//we're passed a switch on or off return it
				val = (SwitchValueEventArgs.On == incoming);
			}
			else
			{//return the state we are after changing
				BoolValueEventArgs newVal = inputFunctionNewUngroupedValue as BoolValueEventArgs;
				// Non-bool state throws here, unlike AssignerAction which only asserts.
				if (!(inputFunctionNewUngroupedValue is BoolValueEventArgs))
				{
					throw new System.ArgumentOutOfRangeException("inputFunctionNewUngroupedValue", "not a BoolValueEventArgs");
				}

				val = newVal.BoolValue;
			}

			return (!val) ? SwitchValueEventArgs.Off : SwitchValueEventArgs.On;
		}
	}
}
