/*
 * Defines a gain control whose knob shows a real value in decibels, with no storage and
 * master/slave link grouping. Its starting gain is 100 when the process runs on a console, or only
 * pretends to, and 0 otherwise.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
    internal sealed class AchievedGainGenericFunction : GainParameterControlRealGenericFunction
    {
        public AchievedGainGenericFunction(FunctionId functionId)
            : base(GetInitialGain())
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId,
                    DisplayAs.Real, names,
                    this, false, ScaleType.Normal,
                    double.NaN, double.NaN, 1.0, DisplayUnits.Decibels,
                    KnobGenericAssignerFunction.LinkBehaviour.BothPhysicalAndDigitalRotation, false, false),
                new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
        }

        private static readonly string[] names = new[] { "AcGn", "Achieved Gain" };

        internal static bool IsOnConsole
        {
            get
            {
                return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
            }
        }

        /// <summary>
        /// Called from the constructor's base call, so the console check is made once, when the
        /// function is built.
        /// </summary>
        private static double GetInitialGain()
        {
            if (!IsOnConsole)
            {
                return 0d;
            }
            return 100d;
        }
    }
}
