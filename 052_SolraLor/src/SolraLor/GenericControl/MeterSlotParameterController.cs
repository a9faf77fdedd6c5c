/*
 * Parameter controller for integer meter slot values, built around a MeterSlotFunction and adding
 * no behaviour of its own.
 */
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal class MeterSlotParameterController : ParameterController<int>
    {
        public MeterSlotParameterController(MeterSlotFunction function)
            : base(function)
        {
        }
    }
}
