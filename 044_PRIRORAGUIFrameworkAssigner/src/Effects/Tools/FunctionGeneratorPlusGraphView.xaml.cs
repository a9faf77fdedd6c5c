/*
 * Code-behind for a frequency-response graph that positions fixed frequency grid lines and gain
 * labels over a plot area. Positions come from display ranges supplied by the configurer on the
 * bound view model. Both update passes rerun at construction, on every DataContext change and on
 * every render-size change. Frequencies map to a logarithmic proportion and gains to a linear one,
 * each scaled by a measured row size into a margin. Entries falling outside 0..1 are collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner.Effects.Tools;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.GUIFramework.Assigner.Effects.Tools
{
    public partial class FunctionGeneratorPlusGraphView
    {
        /// <summary>
        /// Each grid line is paired with the frequency in Hz that it marks.
        /// </summary>
        private readonly List<Tuple<Grid, double>> _verticalLinesAndFreqHz;
        /// <summary>
        /// Left and right labels share each gain, so both sides move together.
        /// </summary>
        private readonly List<Tuple<TextBlock, double>> _horizontalLinesAndDb;

        public FunctionGeneratorPlusGraphView()
        {
            InitializeComponent();
            _verticalLinesAndFreqHz = new List<Tuple<Grid, double>>()
            {
                new Tuple<Grid, double>(_verticalLine16Hz, 16d),
                new Tuple<Grid, double>(_verticalLine63Hz, 63d),
                new Tuple<Grid, double>(_verticalLine250Hz, 250d),
                new Tuple<Grid, double>(_verticalLine1000Hz, 1000d),
                new Tuple<Grid, double>(_verticalLine4000Hz, 4000d),
                new Tuple<Grid, double>(_verticalLine16000Hz, 16000d)
            };
            _horizontalLinesAndDb = new List<Tuple<TextBlock, double>>()
            {
                new Tuple<TextBlock, double>(_leftLabel0Db, 0d),
                new Tuple<TextBlock, double>(_rightLabel0Db, 0d),
                new Tuple<TextBlock, double>(_leftLabelM12Db, -12d),
                new Tuple<TextBlock, double>(_rightLabelM12Db, -12d),
                new Tuple<TextBlock, double>(_leftLabelM24Db, -24d),
                new Tuple<TextBlock, double>(_rightLabelM24Db, -24d),
                new Tuple<TextBlock, double>(_leftLabelM36Db, -36d),
                new Tuple<TextBlock, double>(_rightLabelM36Db, -36d),
                new Tuple<TextBlock, double>(_leftLabelM48Db, -48d),
                new Tuple<TextBlock, double>(_rightLabelM48Db, -48d),
                new Tuple<TextBlock, double>(_leftLabelM60Db, -60d),
                new Tuple<TextBlock, double>(_rightLabelM60Db, -60d),
                new Tuple<TextBlock, double>(_leftLabelM72Db, -72d),
                new Tuple<TextBlock, double>(_rightLabelM72Db, -72d),
                new Tuple<TextBlock, double>(_leftLabelM84Db, -84d),
                new Tuple<TextBlock, double>(_rightLabelM84Db, -84d),
                new Tuple<TextBlock, double>(_leftLabelM96Db, -96d),
                new Tuple<TextBlock, double>(_rightLabelM96Db, -96d)
            };
            DataContextChanged += OnDataContextChanged;
            // Runs before layout, when ActualWidth and ActualHeight are still zero. Positions
            // become correct on the first OnRenderSizeChanged.
            UpdateVerticalLines();
            UpdateHorizontalLines();
        }

        /// <summary>
        /// Null when DataContext is not that view model type or it has no configurer; both
        /// conversion methods fall back on this.
        /// </summary>
        private IConfiguresFunctionGeneratorPlusGraphViewModel GraphConfigurer =>
            (DataContext as FunctionGeneratorPlusGraphViewModel)?.Configurer;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVerticalLines();  // may need updating if new graph configurer is bound
            UpdateHorizontalLines();  // may need updating if new graph configurer is bound
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateVerticalLines();  // size might've changed
            UpdateHorizontalLines();  // size might've changed
        }

        private double FreqToProportion(double freqHz)
        {
            double minFreqHz, maxFreqHz;
            var gvm = GraphConfigurer;
            // With no configurer, min and max are both 1, so the log ratio divides by log(1) = 0.
            // Any frequency above 1 Hz then gives +Infinity and its line is collapsed.
            if (gvm == null)
            {
                minFreqHz = 1d;
                maxFreqHz = 1d;
            }
            else
            {
                minFreqHz = RangeLimitHelper.RangeLimit(gvm.MinGraphDisplayFreqHz, 1d, 24000d);
                maxFreqHz = RangeLimitHelper.RangeLimit(gvm.MaxGraphDisplayFreqHz, 1d, 24000d);
            }
            // Logarithmic scale: with a 16 to 16000 Hz range, 1000 Hz gives ln(62.5) / ln(1000) ≈
            // 0.599.
            var prop = Math.Log(freqHz / minFreqHz) / Math.Log(maxFreqHz / minFreqHz);
            return prop;
        }

        private void UpdateVerticalLines()
        {
            foreach (var grid in _verticalLinesAndFreqHz)
            {
                var prop = FreqToProportion(grid.Item2);
                if ((prop >= 0d) && (prop <= 1d))
                {
                    grid.Item1.Visibility = Visibility.Visible;
                    // A right margin measured from the right edge: at width 500 and proportion
                    // 0.599, 500 × 0.401 ≈ 200.5 rounds to 200, so higher frequencies sit further
                    // right.
                    var margin = Math.Round(_gridRow.ActualWidth * (1d - prop));
                    grid.Item1.Margin = new Thickness(0d, 0d, margin, 0d);
                }
                else
                {
                    grid.Item1.Visibility = Visibility.Collapsed;
                    grid.Item1.Margin = new Thickness(0d);
                }
            }
        }

        private double GainToProportion(double gainDb)
        {
            var gvm = GraphConfigurer;
            // Linear mapping. With -96..0 dB, -12 dB gives 84 / 96 = 0.875. Without a configurer
            // every gain maps to 0, so all labels show at the bottom edge.
            return gvm != null ? (gainDb - gvm.MinGraphDisplayGainDb) / (gvm.MaxGraphDisplayGainDb - gvm.MinGraphDisplayGainDb) : 0d;
        }

        private void UpdateHorizontalLines()
        {
            foreach (var line in _horizontalLinesAndDb)
            {
                var prop = GainToProportion(line.Item2);
                // A NaN proportion, from equal min and max gains, fails both comparisons and
                // collapses the label.
                if ((prop >= 0d) && (prop <= 1d))
                {
                    line.Item1.Visibility = Visibility.Visible;
                    // Top margin from the offset row plus the inverted proportion, raised by half
                    // the label height to center the text on its line. A 200-high host, 0.875 and
                    // a 16-high label give 25 - 8 = 17 plus the margin row.
                    var margin = _horizontalLabelMarginRow.ActualHeight + _horizontalLabelsHostGridRow.ActualHeight * (1d - prop) - line.Item1.ActualHeight * 0.5;
                    margin = Math.Round(margin);
                    line.Item1.Margin = new Thickness(0d, margin, 0d, 0d);
                }
                else
                {
                    line.Item1.Visibility = Visibility.Collapsed;
                    line.Item1.Margin = new Thickness(0d);
                }
            }
        }
    }
}
