/*
 * Integer parameter holding a meter slot that starts at -1, allows the full int range and forwards
 * every set value to its meter assigner. It has no storage or grouping and does nothing on
 * hardware update.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    internal sealed class MeterSlotFunction
        : ParameterControlIntRealGenericFunction
    {
        public MeterSlotFunction(FunctionId functionId)
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(new MeterSlotAssignerFunction(functionId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        public MeterSlotAssignerFunction MeterSlotAssigner
            =>
                GenericAssignerFunction as MeterSlotAssignerFunction;

        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);
            MeterSlotAssigner.MeterSlot = value;
        }
    }
}
