using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib {

	/// <summary>
	/// Class to map a real value to a bunch of leds, either values or switches
	/// </summary>
	public class RealToLed
	{
		readonly RealControl realControl;
		readonly RealLedFunction ledFunction;
		readonly SortedDictionary<double, LedValueEventArgs> ledStates;
		readonly LedValueEventArgs defaultLedState;

		public RealToLed(
							FunctionId realFunctionId, 		// the real function id
							string ledFunctionName,
							string[] ledFunctionLegends,	// the switch legends, if null use defaults
							SortedDictionary<double, LedValueEventArgs> ledStates,	// the led states for the chosen switches
							LedValueEventArgs defaultLedState,
			                AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.LocationNotSpecified) {	// if we are defining assigner function, its location, else default
			var supervisor = Assigner.TheAssigner;	// can never be null because it's a singleton

			this.ledStates = ledStates;
			this.defaultLedState = defaultLedState;

			var realControlName = ledFunctionName + "RealToLedControl";
			realControl = new RealControl(realControlName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, this);
			// Base colour is left at LedOff because each state sent to the LED carries its own
			// colour.
			ledFunction = new RealLedFunction(ledFunctionName, realFunctionId.Regularity, realFunctionId.Regular, realFunctionId.Index, ledFunctionLegends, this); // don't need base colours because we choose them on all leds
			supervisor.AssignById(realControl, realFunctionId, realFunctionLocation);	// create the function if it doesn't exist already
		}

		// This constructor makes the real function for you by setting its details
		public RealToLed(
							string realFunctionName, 		// the real function id
							AssignerRegularity realFunctionRegularity,
							int realFunctionRegular,
							int realFunctionIndex,
							string ledFunctionName,
							string[] ledFunctionLegends,	// the switch legends, if null use defaults
							SortedDictionary<double, LedValueEventArgs> ledStates,	// the led states for the chosen switches
							LedValueEventArgs defaultLedState,
			                AssignerFunctionLocation realFunctionLocation = AssignerFunctionLocation.LocationNotSpecified) 
            : this(new FunctionId(realFunctionName, realFunctionRegularity, realFunctionRegular, realFunctionIndex),
				  ledFunctionName, ledFunctionLegends, ledStates, defaultLedState, realFunctionLocation) {
		}

        // ================================================= ACCESOSRS AND MUTATORS ===================================================
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("RealToLed");

		/// <summary>
		/// External function to retrieve the LedFunction
		/// </summary>
		public AssignerFunction LedFunction { get { return ledFunction;} }


		// ================================================ HELPERS - IMPLEMENTATION ==================================================
		
		// called when an object is freed to remove anything we created that we were reliant on
		void Unregister() {
		}


		// Called by the switch, but controlled by the real control
		// Let the  real control modify the actual value, that means the switch stays in sync and for example the same value can be adjusted by
		// may real controls if you want
		protected void RealValueChanged(double newValue) {
			// Chooses the state for the highest threshold not above the value, e.g. keys 0, 10 and
			// 20 with a value of 15 give the state for 10; a value below every key, or an empty
			// map, gives defaultLedState.
			var ledState = ledStates.LastOrDefault(pare => newValue >= pare.Key).Value ?? defaultLedState;	// find one position previous
			ledFunction.SetLedState(ledState);
		}

		// ============================================ INNER CLASS OUTPUT ========================================================================
		/// <summary>
		/// Real control.
		/// </summary>
		protected class RealControl : AssignerControl
		{
		    readonly RealToLed owner;

		    public RealControl(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, RealToLed adaptor) : base(controlName, controlRegularity, controlRegular, controlIndex) {
				owner = adaptor;
			}

		    void Unregister() {
		    }

		    // ====================================== PRIVATE REAL VALUE INTERFACE FROM CONTROL ============================================

		    /// <summary>
		    /// Called from led switch when the function is changed
		    /// </summary>
		    public override void Display(ValueEventArgs e) {
		        var ourValue = e as RealValueEventArgs;
		        if (ourValue == null) {
		            RealToLed.trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RealToLed.Control Display() called but ValueEventArgs ({0}) isn't RealValueEventArgs", e.GetType());
		            return;
		        }
		        owner.RealValueChanged(ourValue.RealValue);
		    }

		    /// <summary>
		    /// Called by prepare of the switch before we will hear from it or have our display function called
		    /// </summary>
		    public override void Prepare(PrepareEventArgs e) {
		        // The LED function keeps its own legends; base colour and validity are copied from
		        // the real function.
		        HelperFunctions.PassOnPrepareData(e, owner.ledFunction, passOnLegends: false, passOnBaseColour: true, passOnOutputValidity: true, passOnInputValidity: true);
		    }


		    // ================================================= EXTERNAL REAL VALUE INTERFACE ==========================================

		    /// <summary>
		    /// Set the real value - including propagating to the function, which souldn't do anything interesting
		    /// </summary>
		    /// <param name="newValue"></param>
		    public void SetRealValue(double newValue) {
		        Send(new RealValueEventArgs(newValue));
		    }
		}

		// -------------------------- INNER CLASS SWITCH ------------------------------------
		protected class RealLedFunction : AssignerFunction {
			public const int ShortLegendLength = 4;
			readonly RealToLed owner;
			public RealLedFunction(
				string functionToCreateName,
				AssignerRegularity functionToCreateRegularity,
				int functionToCreateRegular,
				int functionToCreateIndex,
				string[] legends,
				RealToLed adaptor)
				: base(
					functionToCreateName,
					functionToCreateRegularity,
					functionToCreateRegular,
					functionToCreateIndex,
					DisplayAs.DisplayAsLed,
					null,
					InputValidity.InputBoolean,
					OutputValidity.OutputNumerical,
					DisplayUnits.DisplayNoUnits,
                    LedColourType.LedOff/* we are setting these individually */,
					true) {
					this.owner = adaptor;
					AddLegends(legends);
			}

			// called when an object is freed to remove anything we created that we were reliant on
			void Unregister() {
			}

			/// <summary>
			/// The LED function only displays; presses on it never change the real value.
			/// </summary>
			protected internal override void Input(ValueEventArgs e) {
				// so we can ignore input
			}

			/// <summary>
			/// Called from the Led Switch, in a libvariable 
			/// </summary>
			/// <param name="newLedState">what we should be displayed as</param>
			public void SetLedState(LedValueEventArgs newLedState) {
				SendToDisplays(newLedState);
			}
		}
	}
}
