/*
 * Combines an up switch function and a down switch function into one scroll function. Each scroll
 * input of N steps becomes N press/release pairs, sent through the up control when the value is
 * positive and through the down control when it is negative. Either original id may be null; that
 * control then borrows the other id's regularity, regular and index and is assigned to NoFunction.
 * Every Prepare that reaches a control re-prepares the scroll function. Its input validity follows
 * the controls' last prepare data, and its base colour is either fixed by the caller or tracked
 * from one chosen control.
 */
#define TRACE

using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors {
	public class SwitchesToScroll {
		private readonly SwitchControl upSwitchControl;
		private readonly SwitchControl downSwitchControl;
		private readonly ScrollFunction scrollFunction;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchesToScroll");
		private readonly SwitchControl baseColourControl;
		private SwitchControl UseBaseColourFrom {
			get {
				return baseColourControl;
			}
		}

		public SwitchesToScroll(
			FunctionId upOriginalSwitchFunctionId, 
			FunctionId downOriginalSwitchFunctionId, 
			string scrollFunctionName, 
			string[] scrollFunctionLegends,
			AssignerFunctionLocation upOriginalSwitchFunctionLocation = AssignerFunctionLocation.PanelOrLocal,
			AssignerFunctionLocation downOriginalSwitchFunctionLocation = AssignerFunctionLocation.PanelOrLocal,
			LedColourType? baseColour = null
		) {
			// At least one of the two ids must be non-null; if both are null, reading Regularity
			// below throws.
			FunctionId upControlId = upOriginalSwitchFunctionId ?? downOriginalSwitchFunctionId;
			FunctionId downControlId = downOriginalSwitchFunctionId ?? upOriginalSwitchFunctionId;
			upSwitchControl = new SwitchControl(
				scrollFunctionName + ".UpSwitchControl",
				upControlId.Regularity,
				upControlId.Regular,
				upControlId.Index,
				this
			);
			downSwitchControl = new SwitchControl(
				scrollFunctionName + ".DownSwitchControl",
				downControlId.Regularity,
				downControlId.Regular,
				downControlId.Index,
				this
			);
			// Null when a fixed base colour is given, so no control's prepare data ever overrides
			// it. Otherwise the up control is the colour source if its id exists, and the down
			// control if not.
			baseColourControl = baseColour != null ? null : (upOriginalSwitchFunctionId != null ? upSwitchControl : downSwitchControl);
			FunctionId combinedFunctionId = upOriginalSwitchFunctionId ?? downOriginalSwitchFunctionId;
			scrollFunction = new ScrollFunction(scrollFunctionName, combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, this, scrollFunctionLegends, baseColour ?? LedColourType.NoLed);
			// Runs before either control is assigned, so both lastPrepareData fields are still
			// null and the scroll function starts as InputNotValid.
			UpdateScrollFunctionPrepareData();
			Assigner instance = Assigner.TheAssigner;
			// A missing switch is assigned to NoFunction, so its control stays assigned and
			// reports no valid input.
			if (upOriginalSwitchFunctionId != null)
				instance.AssignById(upSwitchControl, upOriginalSwitchFunctionId, upOriginalSwitchFunctionLocation);
			else
				instance.Assign(upSwitchControl, instance.NoFunction);
			if (downOriginalSwitchFunctionId != null)
				instance.AssignById(downSwitchControl, downOriginalSwitchFunctionId, downOriginalSwitchFunctionLocation);
			else
				instance.Assign(downSwitchControl, instance.NoFunction);
		}

		public AssignerFunction ScrollAssignerFunction {
			get {
				return scrollFunction;
			}
		}

		public FunctionId ScrollFunctionId {
			get {
				return scrollFunction.Id;
			}
		}

		/// <summary>
		/// Both setters use withUpdate false so that a single PrepareAgain publishes both changes.
		/// For example, if the up control last reported InputValid and the down control
		/// InputNotValid, the scroll function becomes InputValid. A null baseColour leaves the
		/// colour as it is.
		/// </summary>
		public void UpdateScrollFunctionPrepareData(LedColourType? baseColour = null) {
			if (baseColour.HasValue) {
				scrollFunction.SetBaseColour(baseColour.Value, withUpdate: false);
			}
			scrollFunction.SetInputValidity(upSwitchControl.SwitchInputValid || downSwitchControl.SwitchInputValid ? InputValidity.InputValid : InputValidity.InputNotValid, withUpdate: false);
			scrollFunction.PrepareAgain();
		}

		protected class SwitchControl : AssignerControl {
			private SwitchesToScroll adaptor;
			/// <summary>
			/// Null until the first Prepare, which makes SwitchInputValid report false.
			/// </summary>
			private PrepareEventArgs lastPrepareData;

			public SwitchControl(string name, AssignerRegularity regularity, int regular, int index, SwitchesToScroll adaptor)
				: base(name, regularity, regular, index) {
				this.adaptor = adaptor;
				// No initialisation of local state needed.
			}
			public bool SwitchInputValid {
				get {
					return lastPrepareData?.InputValid == InputValidity.InputValid;
				}
			}
			public LedColourType SwitchBaseColour {
				get {
					return lastPrepareData?.BaseColour ?? LedColourType.NoLed;
				}
			}

			public override void Display(ValueEventArgs e) {
				// Not applicable
			}
			public override void Prepare(PrepareEventArgs e) {
				lastPrepareData = e;
				// Passes this control's base colour only when it is the chosen colour source;
				// otherwise null leaves the scroll function's colour unchanged.
				adaptor.UpdateScrollFunctionPrepareData(adaptor.UseBaseColourFrom == this ? (LedColourType?)e.BaseColour : null);
			}

			/// <summary>
			/// Each scroll step reaches the original switch as a full press followed by a release.
			/// </summary>
			public void TriggerScrollAction(short surfaceId) {
				Send(new SwitchValueEventArgs(SwitchEventType.Press, surfaceId));
				Send(new SwitchValueEventArgs(SwitchEventType.Release, surfaceId));
			}
		}

		protected class ScrollFunction : AssignerFunction {
			private SwitchesToScroll adaptor;

			public ScrollFunction(string name, AssignerRegularity regularity, int regular, int index, SwitchesToScroll adaptor, string[] legends, LedColourType initialBaseColour)
				: base(name, regularity, regular, index,
					displayAs: DisplayAs.ClaimedFunctionName,
					initialLastFeedback: null,
					inputValid: InputValidity.InputValid,
					outputValid: OutputValidity.OutputNotValid,
					displayUnits: DisplayUnits.ClaimLegend,
					initialBaseColour: initialBaseColour,
					switchable: true
				) {
				this.adaptor = adaptor;
				AddLegends(legends);
			}

			protected internal override void Input(ValueEventArgs e) {
				// Touch values are accepted silently; any other value that is not a scroll value
				// is traced as an error.
				if (e is ScrollValueEventArgs scrollArgs) {
					int scrollValue = scrollArgs.ScrollValue;
					// For example, a ScrollValue of -3 gives count 3, so three press/release pairs
					// go through the down control. A value of 0 sends nothing.
					int count = Math.Abs(scrollArgs.ScrollValue);
					for (int i = 0; i < count; i++) {
						(scrollValue > 0 ? adaptor.upSwitchControl : adaptor.downSwitchControl).TriggerScrollAction(scrollArgs.SurfaceId);
					}
				} else if (!(e is TouchValueEventArgs)) {
					s_trace.TraceEvent(TraceEventType.Error, "ScrollFunction.Input requires scroll value but got " + e?.GetType());
				}
			}

			/// <summary>
			/// Makes sure PrepareData is a ScrollPrepareEventArgs instance before the base class
			/// collates into it, replacing any other type.
			/// </summary>
			protected override void CollatePrepareData() {
				if (!(PrepareData is ScrollPrepareEventArgs)) {
					PrepareData = new ScrollPrepareEventArgs();
				}
				base.CollatePrepareData();
			}
		}
	}
}
