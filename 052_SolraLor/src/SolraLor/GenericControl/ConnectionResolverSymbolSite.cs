/*
 * Adds an integer meter-source control and its parameter controller. A new value is stored by the
 * base first and then passed to the meter assigner's SourceNumber, which re-prepares the meter.
 * The control starts at -1, accepts any int, has no hardware to update, and has no storage or
 * grouping.
 */
namespace SolraLor.GenericControl
{
    using PRIRORA.GenericFunctionLib;
    using PRIRORA.SolraLor.GenericControl;
    using PRIRORA.NetworkTypes;

    internal sealed class MeterSourceGenericFunction : ParameterControlIntRealGenericFunction
    {
        public MeterSourceGenericFunction(FunctionId functionId)
            : base(-1, int.MinValue, int.MaxValue)
        {
            SetFunctions(new MeterAssignerFunction(functionId, this), new NoGenericStorage(this), new NoGenericGrouping(this));
        }

        public MeterAssignerFunction MeterAssigner
        {
            get
            {
                return GenericAssignerFunction as MeterAssignerFunction;
            }
        }
        protected override void UpdateHardware()
        {
        }

        public override void SetValue(int value)
        {
            base.SetValue(value);
            // SourceNumber returns early on an unchanged value, so only a real change triggers a
            // re-prepare.
            MeterAssigner.SourceNumber = value;
        }
    }

    internal class MeterSourceParameterController : ParameterController<int>
    {
        public MeterSourceParameterController(MeterSourceGenericFunction function)
            : base(function)
        {
        }
    }
}
