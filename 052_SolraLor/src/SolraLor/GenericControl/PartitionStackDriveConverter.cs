/*
 * Defines a gain function that starts at 100 when the process runs on a console and at 0
 * otherwise. It is driven by a knob assigner, keeps no stored value and is linked to a master
 * through master-slave grouping.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.GenericFunctionLib;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
    internal sealed class PartitionStackDriveConverter : GainParameterControlRealGenericFunction
    {
        public PartitionStackDriveConverter(FunctionId functionId)
            : base(GetInitialValue())
        {
            SetFunctions(
                new KnobGenericAssignerFunction(functionId, DisplayAs.Gain, ThresholdLegends, this, false),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
        }

        private static readonly string[] ThresholdLegends = { "AcGn", "Achieved Gain" };

        internal static bool IsOnConsole
        {
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }

        /// <summary>
        /// This is static because it runs as the argument to the base constructor, before any
        /// instance state exists. IsOnConsole is true on a real console or when the pretend flag is
        /// set.
        /// </summary>
        private static double GetInitialValue()
        {
            return IsOnConsole ? 100 : 0;
        }
    }
}
