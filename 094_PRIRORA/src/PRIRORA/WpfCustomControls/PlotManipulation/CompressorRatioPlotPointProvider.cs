/*
 * Supplies the x position for a dynamics plot point from a CompDynGraphCalc's ratio position.
 */
using System.Windows;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.Graphs;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    public class CompressorRatioPlotPointProvider : DynPlotPointProvider
    {
        public CompressorRatioPlotPointProvider() : base() {}

        /// <summary>
        /// Any other calculator type yields 0.0.
        /// </summary>
        protected override double PickXPositionFromGraphCalc(DynGraphCalc calc) =>
            calc is CompDynGraphCalc compCalc ? compCalc.RatioPosition : 0.0;
    }
}
