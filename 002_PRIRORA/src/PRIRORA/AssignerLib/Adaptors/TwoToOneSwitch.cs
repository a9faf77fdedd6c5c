/*
 * Extends TwoToOneSwitchBase so that a third, changeover function decides which original function
 * the combined function follows. A ChangeoverControl assigned to the changeover function stores
 * its prepare data and turns each display value into a choice. Any LED status other than Off
 * selects the on function, and Off selects the off function. While the changeover has no prepare
 * data, or reports output as not valid, the off function is forced. The choice is passed to
 * SetActiveFunction.
 */
#define TRACE

using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors {
	public class TwoToOneSwitch : TwoToOneSwitchBase {
		public TwoToOneSwitch(NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId, NetworkFunctionId changeoverFunctionId, string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null, FunctionType? lockInputTo = null, FunctionType? lockOutputFrom = null, bool mapSwitchOnOffToLockedOutput = false)
			: base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom, lockInputTo, lockOutputFrom, mapSwitchOnOffToLockedOutput) {
			ChangeoverControl changeoverAdaptor = new ChangeoverControl(combinedFunctionId.Name + ".TwoToOneSwitch.ChangeoverControl", combinedFunctionId.Regularity, combinedFunctionId.Regular, combinedFunctionId.Index, this);
			// Runs after the base constructor, so the combined function and both controls exist
			// before changeover values can arrive.
			Assigner.TheAssigner.AssignById(changeoverAdaptor, changeoverFunctionId, location: changeoverFunctionId.Location);
		}
		private void ChangeoverValueChanged(bool useOnFunction) {
			SetActiveFunction(useOnFunction);
		}

		private class ChangeoverControl : AssignerControl {
			private readonly TwoToOneSwitch adaptor;
			private PrepareEventArgs lastPrepareData;

			public ChangeoverControl(string name, AssignerRegularity regularity, int regular, int index, TwoToOneSwitch adaptor)
				: base(name, regularity, regular, index) {
				this.adaptor = adaptor;
			}

			public override void Display(ValueEventArgs e) {
				// For example, if the last prepare data said OutputNotValid, any display value,
				// whatever its type, selects the off function.
				if (lastPrepareData != null && lastPrepareData.OutputValid == OutputValidity.OutputValid) {
					if (!(e is LedValueEventArgs ledValueEventArgs)) {
						s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(), typeof(LedValueEventArgs));
					} else {
						adaptor.ChangeoverValueChanged(ledValueEventArgs.LedStatus != LedStatus.Off);
					}
				} else {
					adaptor.ChangeoverValueChanged(false);
				}
			}
			public override void Prepare(PrepareEventArgs e) {
				// A DisplayAs other than LedValue is traced, but the data is still stored and
				// used.
				if (e.DisplayAs != DisplayAs.LedValue) {
					s_trace.TraceEvent(TraceEventType.Error, 0, "TwoToOneSwitchChangeoverControl received Prepare with DisplayAs {0}", e.DisplayAs);
				}
				lastPrepareData = e;
			}
		}

	}
}
