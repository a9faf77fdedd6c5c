/*
 * "Achieved Gain" control shown as a persistent virtual slider in percent. It uses a linear knob
 * assigner, keeps no storage, and links into master/slave groups. Its starting value depends on
 * whether the process counts as running on a console.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.GenericControl;

namespace SolraLor.GenericControl
{
    internal sealed class NodeQueueBuilderType : GainParameterControlRealGenericFunction
    {
        #region Names

        private static readonly string[] Names = new string[] { "AcGn", "Achieved Gain" };

        #endregion

        #region  Constructors

        public NodeQueueBuilderType(FunctionId functionId)
            : base(GetInitialGain())
        {
            SetFunctions(
                new KnobGenericAssignerFunction
                (
                    functionId,
                    PRIRORA.NetworkTypes.DisplayAs.Persistent | PRIRORA.NetworkTypes.DisplayAs.VirtualSlider,
                    NodeQueueBuilderType.Names,
                    this,
                    false,
                    PRIRORA.NetworkTypes.ScaleType.Linear,
                    double.NaN,
                    double.NaN,
                    1d,
                    PRIRORA.NetworkTypes.DisplayUnits.Percent
                ),
            new NoGenericStorage(this),
            new LinkToMasterSlaveGenericGrouping(this)
            );
        }

        #endregion

        /// <summary>
        /// True when the process is on a console or is set to pretend it is.
        /// </summary>
        internal static bool EnableAssistant
        {
            get
            {
                return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;
            }
        }

        /// <summary>
        /// Picks the starting gain: for example, a console process starts at 100, anything else at
        /// 0.
        /// </summary>
        private static double GetInitialGain()
        {
            if (!EnableAssistant)
                return default(double);

            return 100d;
        }
    }
}
