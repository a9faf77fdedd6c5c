/*
 * Achieved-gain fader with no storage and master/slave link grouping, whose starting value depends
 * on where the process runs.
 */
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace SolraLor.GenericControl
{
    internal sealed class SymbolDesignerPaneEditor : GainParameterControlRealGenericFunction
    {
        public SymbolDesignerPaneEditor(FunctionId funcId)
            : base(CopyContext())
        {
            // Unlike DeviceFactoryPaneEditor, no dynamic-lock input validity is set here.
            SetFunctions(
                new KnobGenericAssignerFunction(
                    funcId, DisplayAs.GenericParameterFader, TerminalName, this, false, ScaleType.Linear,
                    double.NaN, double.NaN, 1, DisplayUnits.GenericAbstractUnits, KnobGenericAssignerFunction.LinkBehaviour.Nothing,
                    false, false),
                new NoGenericStorage(this),
                new LinkToMasterSlaveGenericGrouping(this));
        }

        private static readonly string[] TerminalName = { "AcGn", "Achieved Gain" };

        internal static bool ClonePane => ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole;

        /// <summary>
        /// Evaluated once, before the base constructor runs: the result is 100 when the process is
        /// on a console or pretending to be, otherwise 0.
        /// </summary>
        private static double CopyContext()
        {
            if (!ClonePane)
            {
                return 0;
            }

            return 100;
        }
    }
}
