using System.Windows;
using System.Windows.Media;
using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Represents a plot, which acts as a sub-plot on a larger <see cref="IMultiEQGraphCalc"/>,
    /// which represents a "Self-Plotting" graph calc.
    /// </summary>
    public class EQGraphSubPlot : EQGraphPlot
    {
        /// <summary>
        /// The default <see cref="GraphIndex"/> of the plot.
        /// </summary>
        public const int DefaultGraphIndex = 0;

        /// <summary>
        /// The GraphIndex dependency property definition.
        /// </summary>
        public static readonly DependencyProperty GraphIndexProperty =
            DependencyProperty.Register(nameof(GraphIndex), typeof(int), typeof(EQGraphSubPlot),
                new PropertyMetadata(DefaultGraphIndex,
                    (o, _) => ((EQGraphSubPlot) o).OnGraphIndexChanged()));

        /// <summary>
        /// Whether the curve is filled with the plot colour.
        /// </summary>
        private bool colorEnabled = true;

        /// <summary>
        /// Called when GraphIndexProperty changes.
        /// </summary>
        private void OnGraphIndexChanged()
        {
            // Values for the new index are fetched at once. The redraw happens only when they
            // differ from the cached curve.
            if (RefreshValuesCacheFromGraphCalc())
            {
                RedrawLine();
            }
        }

        /// <summary>
        /// the sub-plot index of the graph calc. 0 corresponds to the
        /// primary graph calc. 
        /// </summary>
        public int GraphIndex
        {
            get => (int) GetValue(GraphIndexProperty);
            set => SetValue(GraphIndexProperty, value);
        }

        /// <summary>
        /// Called when <see cref="EQGraphPlot.HorizontalMargin"/> changes.
        /// </summary>
        protected override void OnHorizontalMarginChanged()
        {
            base.OnHorizontalMarginChanged();
            // Colours are reapplied after the margin redraw as well as on the base path, so any
            // change in colour state is picked up with the new geometry.
            ReapplyPlotLineColours();
        }

        /// <summary>
        /// Processes only global graph updates and updates for this plot's graph index.
        /// </summary>
        protected override bool ShouldProcessGraphUpdate(GraphUpdateEventArgs graphUpdateEventArgs)
        {
            if (!base.ShouldProcessGraphUpdate(graphUpdateEventArgs))
            {
                return false;
            }

            // Global updates affect every curve, so each sub-plot refreshes itself.
            if (graphUpdateEventArgs.IsGlobal)
            {
                return true;
            }

            var graphIndexInt = 0;

            // An update whose index cannot be read is ignored, unless it is global.
            return graphUpdateEventArgs.GetIndex(out graphIndexInt) && graphIndexInt == GraphIndex;
        }

        /// <inheritdoc />
        protected override double[] GetPlotValuesArray(IMultiEQGraphCalc multiGraphCalc)
        {
            // Saved so that a change to colorEnabled reported by the calc reapplies the fill.
            var lastColorEnabled = colorEnabled;

            if (multiGraphCalc == null)
            {
                // A single zero value keeps the cache non-empty, so GetPlotPoints can still read
                // plotValues[0].
                return new double[1];
            }

            var returnValue = multiGraphCalc.GetSinglePlotValueArray(GraphIndex, out colorEnabled, PlotType);

            if (lastColorEnabled != colorEnabled)
            {
                ReapplyPlotLineColours();
            }

            return returnValue;
        }

        /// <summary>
        /// Sets plot stroke & fill colours.
        /// </summary>
        protected override void ApplyPlotLineColours()
        {
            SetStrokeColour();
            SetFillColour();
        }

        /// <summary>
        /// Sets the stroke colour for the PlotLine. 
        /// </summary>
        private void SetStrokeColour()
        {
            // The stroke uses PlotStroke only when UseDefaultPlotStroke is set; otherwise it takes
            // the fill colour. UseDefaultPlotStroke has no change callback, so a new value shows
            // only at the next colour reapply.
            Line.SetStroke(UseDefaultPlotStroke ? PlotStroke : PlotColour);
        }

        /// <summary>
        /// Sets the fill colour for the PlotLine.
        /// </summary>
        private void SetFillColour()
        {
            // When the calc reports the curve as not coloured, the fill becomes transparent and
            // only the stroke is left.
            Line.SetFill(colorEnabled
                ? PlotColour
                : Brushes.Transparent);
        }
    }
}
