/*
 * Gives the point that PointId selects on the attached DynTimePlot.
 */
using System.Windows;

namespace PRIRORA.WpfCustomControls.PlotManipulation
{
    public class DynTimePlotPointProvider : PlotPointProvider
    {
        private DynTimePlot.PointId _pointId;

        public DynTimePlotPointProvider() : base() {}

        public DynTimePlot.PointId PointId {
            get => _pointId;
            set => _pointId = value;
        }

        public override Point PlotPoint {
            // The GraphCalc check runs before the lookup, so a DynTimePlot without a calculator,
            // or any other plot type, yields the origin (0, 0).
            get => this.Plot is DynTimePlot plot && plot.GraphCalc != null ? plot.GetPointAt(this.PointId) :
                new Point(0.0, 0.0);
        }
    }
}
