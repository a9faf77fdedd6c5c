/*
 * Wraps an integer function for a parameter controller. The nested function defaults to 0, spans
 * the full int range, shows as an unsigned knob, is stored according to autoSection, and is not
 * grouped.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using JetBrains.Annotations;

namespace PRIRORA.SolraLor.GenericControl
{
    public class IntParameterController : ParameterController<int>
    {
        public IntParameterController([NotNull]ParameterControlIntRealGenericFunction function) : base(function)
        {
            PriroraAssert.Assert(function != null);
        }

        public sealed class Function : ParameterControlIntRealGenericFunction
        {
            /// <summary>
            /// The full int range means no limits beyond the type itself. The assertions run before
            /// SetFunctions so that a null id or legends is caught before the assigner is built.
            /// </summary>
            public Function([NotNull]FunctionId functionId, [NotNull]string[] legends, AutoSection autoSection) :
                base(0, int.MinValue, int.MaxValue)
            {
                PriroraAssert.Assert(functionId != null);
                PriroraAssert.Assert(legends != null);
                SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.UnsignedKnob, legends, this), StorageHelper.BuildStorage(this, autoSection, false), new NoGenericGrouping(this));
            }
        }
    }
}
