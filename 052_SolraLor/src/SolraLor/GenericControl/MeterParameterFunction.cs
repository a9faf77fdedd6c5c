/*
 * An integer parameter that selects a meter number, starting at -1 over the full int range, with
 * no storage or grouping. SetValue stores the value and then passes it to the meter assigner's
 * MeterNumber.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
	internal sealed class MeterParameterFunction : ParameterControlIntRealGenericFunction
	{
		public MeterParameterFunction(FunctionId functionId)
			: base(-1, int.MinValue, int.MaxValue)
		{
			SetFunctions(new MeterAssignerFunction(functionId, this),
				new NoGenericStorage(this), new NoGenericGrouping(this));
		}

        public MeterAssignerFunction MeterAssigner => GenericAssignerFunction as MeterAssignerFunction;

        /// <summary>
        /// Empty, so the base hardware update never runs for this parameter.
        /// </summary>
        protected override void UpdateHardware()
		{
		}

		public override void SetValue(int value)
		{
			base.SetValue(value);
			MeterAssigner.MeterNumber = value;
		}
	}
}
