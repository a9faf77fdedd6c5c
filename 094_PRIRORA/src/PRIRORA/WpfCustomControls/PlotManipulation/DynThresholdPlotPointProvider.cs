/*
 * Supplies the x position for a dynamics plot point directly from the calculator's threshold
 * position, for any DynGraphCalc.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Graphs;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    public class DynThresholdPlotPointProvider : DynPlotPointProvider
    {
        public DynThresholdPlotPointProvider() : base() {}
        protected override double PickXPositionFromGraphCalc(DynGraphCalc calc) => calc.ThresholdPosition;
    }
}
