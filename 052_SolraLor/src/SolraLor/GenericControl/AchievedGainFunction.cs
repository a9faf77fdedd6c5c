/*
 * Defines a gain parameter shown in relative decibels on a linear knob, with no stored value and
 * master/slave link grouping, whose starting value depends on whether the process runs on a
 * console.
 */
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
    internal sealed class AchievedGainFunction
        : GainParameterControlRealGenericFunction
    {
        private static readonly string[] Names = { "AcGn", "Achieved Gain" };

        public AchievedGainFunction(FunctionId functionId)
            : base(GetInitialValue())
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.DecibelsRelative, Names, this, false,
                                                ScaleType.Linear),
                new NoGenericStorage(this), new LinkToMasterSlaveGenericGrouping(this));
        }

        internal static bool IsOnConsole
        {
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        private static double GetInitialValue()
        {
            // The value starts at 100 on a real or pretended console and at 0 otherwise.
            return IsOnConsole ? 100.0 : 0.0;
        }
    }
}
