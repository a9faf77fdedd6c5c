/*
 * Integer parameter controller bound to a meter parameter function, adding nothing to its base.
 */
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    class MeterParameterController : ParameterController<int>
    {
        public MeterParameterController(MeterParameterControlGenericFunction function) : base(function) { }
    }
}
