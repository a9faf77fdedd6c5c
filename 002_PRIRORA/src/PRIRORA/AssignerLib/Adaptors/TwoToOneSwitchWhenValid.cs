/*
 * Picks the active function from the on function's validity. Whenever the on original reports
 * prepare data, the on function becomes active if its output is valid, and the off function
 * becomes active if not. Prepare data from the off original never changes the choice, and no input
 * or output lock is set.
 */
#define TRACE

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AssignerLib.Adaptors {
	public class TwoToOneSwitchWhenValid : TwoToOneSwitchBase {
		public TwoToOneSwitchWhenValid(NetworkFunctionId offOriginalFunctionId, NetworkFunctionId onOriginalFunctionId, FunctionId combinedFunctionId, string[] combinedFunctionLegends = null, FunctionType? pullLegendsFrom = null, FunctionType? pullColourFrom = null)
			: base(offOriginalFunctionId, onOriginalFunctionId, combinedFunctionId, combinedFunctionLegends, pullLegendsFrom, pullColourFrom) {
		}
		/// <summary>
		/// Called after the new data is stored, so the SetActiveFunction call here already pushes
		/// the new active type's data.
		/// </summary>
		protected override void UpdateActiveFunctionOnControlPrepareDataChaged(FunctionType functionType, PrepareEventArgs prepareData) {
			if (functionType == FunctionType.OnFunction) {
				bool outputValid = prepareData.OutputValid == OutputValidity.OutputValid;
				SetActiveFunction(outputValid);
			}
		}
	}
}
