/*
 * An integer parameter controller that is built around a meter generic function.
 */
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal class MeterParameterController : ParameterController<int>
    {
        public MeterParameterController( MeterGenericFunction function ) : base( function ) { }
    }
}
