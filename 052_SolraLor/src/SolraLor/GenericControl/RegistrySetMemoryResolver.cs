/*
 * Defines the achieved-gain parameter: a linear knob with a hidden link, no storage and
 * master/slave grouping, whose initial value depends on whether the process runs on a console.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor.GenericControl
{
    internal sealed class RegistrySetMemoryResolver
        :
            GainParameterControlRealGenericFunction
    {
        private readonly static string[] firstOutput = { "AcGn", "Achieved Gain" };
        /// <summary>
        /// Re-read on every access; true when the process is on a console or only pretends to be.
        /// </summary>
        internal static bool SavePageAndJoinDirectory
        { 
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        /// <summary>
        /// Static because it feeds the base constructor call, which cannot use instance members; it
        /// gives 100.0 on a console or pretended console and 0.0 otherwise.
        /// </summary>
        private static double UncheckOutlineAndJoinDirectory()
        {
            if (!SavePageAndJoinDirectory)
            {
                return 0.0;
            }
            return 100.0;
        }

        public RegistrySetMemoryResolver(FunctionId previousKeywords)
            :
                base(UncheckOutlineAndJoinDirectory())
        {
            SetFunctions(
                    new KnobGenericAssignerFunction(
                            previousKeywords,
                            DisplayAs.Gain,
                            firstOutput,
                            this,
                            false,
                            ScaleType.Linear,
                            double.NaN,
                            double.NaN,
                            1.0,
                            DisplayUnits.Abstract,
                            KnobGenericAssignerFunction.LinkBehaviour.HiddenLink),
                    new NoGenericStorage(this),
                    new LinkToMasterSlaveGenericGrouping(this));
        }
    }
}
