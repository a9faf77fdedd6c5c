/*
 * Builds a float analogue gain controller whose function is grouped by an offset-relative
 * master/slave grouping, supplied as a factory.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl.GenericFunctions;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.GenericControl
{
    public class GroupedFloatAnalogueGainParameterController : FloatAnalogueGainParameterController
    {
        public GroupedFloatAnalogueGainParameterController(FunctionId functionId, AutoSection autoSection = AutoSection.NotSet, string[] legends = null) :
            base(new FloatAnalogueGainParameterControlRealGenericFunction(functionId, autoSection, legends, RelativeControl))
        {
        }

        /// <summary>
        /// The function calls this factory with itself. The grouping wraps the function it
        /// receives, with null as the second argument.
        /// </summary>
        private static GenericGrouping RelativeControl(RealGenericFunction f)
        {
            return new OffsetRelativeMasterSlaveGenericGrouping(f, null);
        }
    }
}
