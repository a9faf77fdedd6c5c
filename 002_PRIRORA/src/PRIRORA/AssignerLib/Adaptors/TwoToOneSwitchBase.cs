/*
 * Presents one combined switch function in place of two original functions, an off function and an
 * on function, with one of them active at a time. For each FunctionType a control is assigned to
 * the original function, and the controls report prepare data and LED display values into per-type
 * dictionaries. The combined function forwards the prepare data and display value of the active
 * type, or of a locked type, and sends switch input to the active type's control, or to a locked
 * one. Subclasses call SetActiveFunction to change the active type. Optional settings tie legends,
 * base colour, input or output to one fixed type.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors
{
	public class TwoToOneSwitchBase
	{
		/// <summary>
		/// The constructor iterates both values, and activeFunction starts as OffFunction because
		/// that is the enum's default value, 0.
		/// </summary>
		public enum FunctionType
		{
			OffFunction = 0,
			OnFunction = 1
		}

		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TwoToOneSwitch");
		private static readonly string[] s_defaultLegends = { "----" };
		private readonly TwoToOneSwitchFunction combinedFunction;
		private FunctionType activeFunction;
		private readonly bool passLegendsThrough;
		private readonly FunctionType? legendsFrom;
		private readonly FunctionType? colourFrom;
		private readonly FunctionType? inputLockedTo;
		private readonly FunctionType? outputLockedFrom;
		private readonly bool mapOnOffToLockedOutput;
		/// <summary>
		/// Each of these dictionaries holds one entry per FunctionType. The display and prepare
		/// entries stay null until that type's control reports.
		/// </summary>
		private readonly Dictionary<FunctionType, TwoToOneSwitchControl> controls = new Dictionary<FunctionType, TwoToOneSwitchControl>();
		private readonly Dictionary<FunctionType, LedValueEventArgs> displayValues = new Dictionary<FunctionType, LedValueEventArgs>();
		private readonly Dictionary<FunctionType, PrepareEventArgs> prepareDatas = new Dictionary<FunctionType, PrepareEventArgs>();
		/// <summary>
		/// True when the last value forwarded was a Press, so that a change of active type can
		/// first send Release to the old type.
		/// </summary>
		private bool switchPressed;

		protected TwoToOneSwitchBase(NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId, string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null, FunctionType? lockInputTo = null, FunctionType? lockOutputFrom = null, bool mapSwitchOnOffToLockedOutput = false) {
			Assigner assigner = Assigner.TheAssigner;
			// Legends come from the original functions only when the caller gives neither explicit
			// legends nor a legends source type. Otherwise they come from the caller's array or
			// from ReplaceLegends.
			passLegendsThrough = combinedFunctionLegends == null && !pullLegendsFrom.HasValue;
			legendsFrom = pullLegendsFrom;
			string[] legendsSource = combinedFunctionLegends ?? s_defaultLegends;
			colourFrom = pullColourFrom;
			inputLockedTo = lockInputTo;
			outputLockedFrom = lockOutputFrom;
			mapOnOffToLockedOutput = mapSwitchOnOffToLockedOutput;
			// Built before the loop because the controls' callbacks, which can run once a control
			// is assigned, forward into combinedFunction.
			combinedFunction = new TwoToOneSwitchFunction(combinedFunctionId, legendsSource, this);

			foreach (FunctionType functionType in Enum.GetValues(typeof(FunctionType))) {
				NetworkFunctionId originalFunctionId = functionType == FunctionType.OffFunction ? offOriginalFunctionId : onOriginalFunctionId;
				TwoToOneSwitchControl control = new TwoToOneSwitchControl(combinedFunctionId.Name + ".TwoToOneSwitch." + functionType + "Control", combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, functionType, this);
				controls[functionType] = control;
				// Seeded with null before assigning so that this type's entries exist when its
				// control's callbacks look them up.
				prepareDatas[functionType] = null;
				displayValues[functionType] = null;

				assigner.AssignById(control, originalFunctionId, location: originalFunctionId.Location);
			}
		}
		public AssignerFunction CombinedSwitchFunction {
			get {
				return combinedFunction;
			}
		}
		private void PassOnActivePrepareData() {
			PrepareEventArgs prepareData = prepareDatas[activeFunction];
			if (prepareData != null) {
				// The colour flag is passed only when no colour source type is set; when one is
				// set, ControlPrepareDataChanged applies its colour through SetBaseColour instead.
				HelperFunctions.PassOnPrepareData(prepareData, combinedFunction, passLegendsThrough, colourFrom == null, true, true);
			}
		}

		protected virtual void UpdateActiveFunctionOnControlPrepareDataChaged(FunctionType functionType, PrepareEventArgs prepareData) {
			// Base version does nothing
		}
		/// <summary>
		/// The order matters: store the data first, let the subclass change the active type (which
		/// repushes through SetActiveFunction), then push if this type is active. Legends and
		/// colour from their source types are applied whether or not that type is active.
		/// </summary>
		private void ControlPrepareDataChanged(FunctionType functionType, PrepareEventArgs prepareData) {
			prepareDatas[functionType] = prepareData;
			UpdateActiveFunctionOnControlPrepareDataChaged(functionType, prepareData);
			if (functionType == activeFunction) {
				PassOnActivePrepareData();
			}
			if (functionType == legendsFrom) {
				combinedFunction.ReplaceLegends(prepareDatas[functionType].Legends, true);
			}
			if (functionType == colourFrom) {
				combinedFunction.SetBaseColour(prepareDatas[functionType].BaseColour, true);
			}
		}
		private void SendActiveDisplayValue() {
			// A locked output type overrides the active one, so display values from the other type
			// are stored but never sent.
			FunctionType key = outputLockedFrom ?? activeFunction;
			LedValueEventArgs displayValue = displayValues[key];
			if (displayValue != null) {
				combinedFunction.SendToDisplays(displayValue);
			}
		}
		private void ControlDisplayValueChanged(FunctionType functionType, LedValueEventArgs displayValue) {
			displayValues[functionType] = displayValue;
			FunctionType key = outputLockedFrom ?? activeFunction;
			if (functionType == key) {
				SendActiveDisplayValue();
			}
		}
		private void NewValueFromFunction(SwitchValueEventArgs value) {
			s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor sending {0} to underlying function via control for {1}.", value.SwitchValue, activeFunction);
			SwitchValueEventArgs tempFunctionInputValue = value;
			FunctionType destFuncType = inputLockedTo ?? activeFunction;
			// For example, with outputLockedFrom set to OnFunction, On is sent as On to the on
			// control, and Off is turned into On and sent to the off control. Press and Release
			// are not remapped and go to inputLockedTo or to the active type.
			if (mapOnOffToLockedOutput) {
				if (outputLockedFrom == null) {
					s_trace.TraceEvent(TraceEventType.Error, "NewValueFromFunction: mapSwitchOnOffToLockedOutput specified, but no locked output function specified");
				} else {
					FunctionType mapToFunction = outputLockedFrom.Value;
					// Map "true" to locked output function and "false" to "not-locked output function"
					if (value.SwitchValue == SwitchEventType.On) // True
						destFuncType = mapToFunction;
					else if (value.SwitchValue == SwitchEventType.Off) // False
					{
						tempFunctionInputValue = new SwitchValueEventArgs(SwitchEventType.On, value.SurfaceId);
						destFuncType = mapToFunction == FunctionType.OffFunction ? FunctionType.OnFunction : FunctionType.OffFunction;
					}
				}
			}
			// Records the value actually forwarded, after any remapping.
			switchPressed = tempFunctionInputValue.SwitchValue == SwitchEventType.Press;
			controls[destFuncType].Send(tempFunctionInputValue);
		}
		protected void SetActiveFunction(bool useOnFunction) {
			FunctionType newFunction = useOnFunction ? FunctionType.OnFunction : FunctionType.OffFunction;
			// When the type changes while a switch is held, Release goes to the old active type's
			// control before the switch-over. The stored prepare data and display value of the new
			// type are then pushed.
			if (activeFunction != newFunction) {
				if (switchPressed) {
					switchPressed = false;
					controls[activeFunction].Send(SwitchValueEventArgs.Release);
				}
				activeFunction = newFunction;
				PassOnActivePrepareData();
				SendActiveDisplayValue();
			}
		}
		private class TwoToOneSwitchControl : AssignerControl {
			private readonly TwoToOneSwitchBase adaptor;
			private readonly FunctionType functionType;

			public TwoToOneSwitchControl(string name, AssignerRegularity regularity, int regular, int index, FunctionType functionType, TwoToOneSwitchBase adaptor)
				: base(name, regularity, regular, index) {
				this.adaptor = adaptor;
				this.functionType = functionType;
			}
			public override void Prepare(PrepareEventArgs e) {
				adaptor.ControlPrepareDataChanged(functionType, e);
			}
			public override void Display(ValueEventArgs e) {
				if (!(e is LedValueEventArgs ledValueEventArgs)) {
					s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
				} else {
					adaptor.ControlDisplayValueChanged(functionType, ledValueEventArgs);
				}
			}
		}

		private class TwoToOneSwitchFunction : AssignerFunction {
			private readonly TwoToOneSwitchBase adaptor;

			public TwoToOneSwitchFunction(FunctionId functionId, string[] legends, TwoToOneSwitchBase adaptor)
				: base(functionId,
					   displayAs: DisplayAs.LedValue,
					   initialLastFeedback: null,
					   inputValid: InputValidity.InputValid,
					   outputValid: OutputValidity.OutputValid,
					   displayUnits: DisplayUnits.ClaimLegend,
					   initialBaseColour: LedColourType.NoLed,
					   switchable: true
				) {
				this.adaptor = adaptor;
				AddLegends(legends);
			}
			protected internal override void Input(ValueEventArgs e) {
				// Input that is not a switch value is traced and dropped.
				if (!(e is SwitchValueEventArgs switchValueEventArgs)) {
					s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchFunction.Input() called, but value isn't SwitchValueEventArgs");
				} else {
					s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adaptor function received input {0}", switchValueEventArgs.SwitchValue);
					adaptor.NewValueFromFunction(switchValueEventArgs);
				}
			}
		}
	}
}
