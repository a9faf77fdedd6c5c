/*
 * Defines a gain control whose starting value depends on whether the process runs on a console. It
 * is exposed as a linear percentage knob with offset linking, keeps no stored value and groups by
 * master/slave link.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;
using PRIRORA.UtilsLib.OS.Windows;

namespace SolraLor.GenericControl
{
    internal sealed class AchievedGainFunction : GainParameterControlRealGenericFunction
    {
        private static readonly string[] filterPosition = new[] { "AcGn", "Achieved Gain" };
        public AchievedGainFunction(FunctionId functionId)
            : base(GetDefaultGain())
        {
            SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.Tier, filterPosition, this,
                                                         false, ScaleType.Linear, double.NaN,
                                                         double.NaN, 1, DisplayUnits.Percentage,
                                                         KnobGenericAssignerFunction.LinkBehaviour.Offset),
                         new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
        }

        /// <summary>
        /// True when either flag is set, so setting only the pretend flag is enough to switch the
        /// default gain.
        /// </summary>
        internal static bool IsOnConsole
        {
            get
            {
                return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
            }
        }

        private static double GetDefaultGain()
        {
            // This is static because it runs inside the base constructor call, before the instance
            // exists. Worked case: on a console (real or pretended) the base gets 100; otherwise
            // it gets 0.
            if (!IsOnConsole)
                return 0;
            return 100;
        }
    }
}
