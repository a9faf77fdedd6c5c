/*
 * Gives the plot point for one chosen parameter, asking the attached AfvTimePlot for it by
 * ParameterType.
 */
using System.Windows;
using PRIRORA.DisplayUtils.Graphs;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    public class AfvTimePlotPointProvider : PlotPointProvider
    {
        private AfvTimeGraphCalc.Parameter _parameterType;

        public AfvTimePlotPointProvider() : base() {}

        public AfvTimeGraphCalc.Parameter ParameterType {
            get => _parameterType;
            set => _parameterType = value;
        }

        public override Point PlotPoint
        {
            // Any other plot type, or no plot, yields the origin (0, 0).
            get => this.Plot is AfvTimePlot plot ? plot.GetParameterPoint(ParameterType) : new Point(0.0, 0.0);
        }
    }
}
