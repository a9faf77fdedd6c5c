/*
 * Wraps an existing function so that its LED display output shows up under a new, output-only
 * function. The constructor builds a private control and assigns it to the original function. It
 * also builds a private LED function that reuses the original's regularity, regular and index.
 * Display values that reach the control go through ControlDisplayValueChanged to the LED function,
 * which sends them to its own displays. Prepare data from the original is copied onto the LED
 * function, and any input sent to the LED function is only traced as an error.
 */
#define TRACE
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors {
	public class SwitchToLed {
		private readonly SwitchToLedControl switchControl;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchToLed");
		private static readonly string[] s_defaultLegends = { "----" };
		private readonly LedOutputFunction ledFunction;

		public SwitchToLed(FunctionId originalFunctionId, string ledFunctionName, string[] ledFunctionLegends = null, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.BehindPanel) {
			Assigner instance = Assigner.TheAssigner;
			// True only when the caller gives no legends, in which case the "----" default is
			// used. The flag is handed to PassOnPrepareData on every Prepare.
			PassLegendsThrough = ledFunctionLegends == null;
			string[] legendsSource = ledFunctionLegends ?? s_defaultLegends;
			string controlName = ledFunctionName + ".SwitchControl";
			switchControl = new SwitchToLedControl(controlName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, this);
			ledFunction = new LedOutputFunction(ledFunctionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index, legendsSource);
			// Assignment comes last because any Prepare or Display that reaches the control uses
			// ledFunction and PassLegendsThrough, and both are set by this point.
			instance.AssignById(switchControl, originalFunctionId, originalFunctionLocation);
		}
		public SwitchToLed(string originalFunctionName, AssignerRegularity originalFunctionRegularity, int originalFunctionRegular, int originalFunctionIndex, string ledFunctionName, string[] ledFunctionLegends=null, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.BehindPanel)
			: this(new FunctionId(originalFunctionName, originalFunctionRegularity, originalFunctionRegular, originalFunctionIndex), ledFunctionName, ledFunctionLegends, originalFunctionLocation) {
		}

		public bool PassLegendsThrough { get; private set; }
		public AssignerFunction LedFunction {
			get {
				return ledFunction;
			}
		}

		public FunctionId LedFunctionId {
			get {
				return ledFunction.Id;
			}
		}

		protected void ControlDisplayValueChanged(LedValueEventArgs ledValueEventArgs) {
			ledFunction.SendToDisplays(ledValueEventArgs);
		}

		private class SwitchToLedControl : AssignerControl {
			private SwitchToLed adaptor;

			public SwitchToLedControl(string name, AssignerRegularity regularity, int regular, int index, SwitchToLed adaptor)
				: base(name, regularity, regular, index) {
				this.adaptor = adaptor;
			}

			public override void Prepare(PrepareEventArgs e) {
				// Copies the original function's prepare data onto the LED function, passing
				// PassLegendsThrough as the legends flag.
				HelperFunctions.PassOnPrepareData(e, adaptor.ledFunction, adaptor.PassLegendsThrough, true, true, false);
			}
			public override void Display(ValueEventArgs e) {
				// Display values that are not LED values are traced and dropped, so the LED
				// function only ever sends LedValueEventArgs.
				if (!(e is LedValueEventArgs ledValueEventArgs)) {
					s_trace.TraceEvent(TraceEventType.Error, 0, "SwitchToLedControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
				} else {
					adaptor.ControlDisplayValueChanged(ledValueEventArgs);
				}
			}
		}

		private class LedOutputFunction : AssignerFunction {
			public LedOutputFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends)
				: base(name, regularity, regular, index,
					   displayAs: DisplayAs.LedValue,
					   initialLastFeedback: null,
					   inputValid: InputValidity.InputNotValid,
					   outputValid: OutputValidity.OutputValid,
					   displayUnits: DisplayUnits.ClaimLegend,
					   initialBaseColour: LedColourType.NoLed,
					   switchable: true
				) {
				AddLegends(legends);
			}

			protected internal override void Input(ValueEventArgs e) {
				// The function is built with InputNotValid, so input is unexpected; it is traced
				// and ignored.
				s_trace.TraceEvent(TraceEventType.Error, "LED Function received input");
			}
		}
	}
}
