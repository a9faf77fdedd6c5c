/*
 * Draws a filled level bar whose top edge height represents RealValue on a fixed gain range. The
 * content is a single Polyline used as a closed polygon. UpdateLine rebuilds its points and
 * colours on the dispatcher at Render priority. It runs whenever RealValue, InputValid or
 * OutputValid changes, or when the size changes by more than one unit. When either validity flag
 * is not valid, the bar turns gray. Otherwise it uses LineColor for the stroke and GraphColor for
 * the fill.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using PRIRORA.NetworkTypes;

namespace PRIRORA.WpfCustomControls
{
    public class NoisePlot : ContentControl
    {
        /// <summary>
        /// These static values set the mapped range from -96 up to 0 and are shared by all
        /// instances. RealValue's default of -96 is captured when the property is registered.
        /// </summary>
        protected static double m_minGain = -96;
        protected static double m_gainRange = 96;

        public NoisePlot() : base()
        {
            // The line starts transparent. UpdateLine assigns the real colours.
            m_line = new Polyline();
            m_line.Stroke = Brushes.Transparent;
            m_line.StrokeThickness = 2;
            m_line.StrokeStartLineCap = PenLineCap.Round;
            m_line.StrokeEndLineCap = PenLineCap.Round;
            m_polygonPoints = new PointCollection();
            Content = m_line;
        }

        protected Polyline m_line;
        protected PointCollection m_polygonPoints;

        public static readonly DependencyProperty InputValidProperty
            = DependencyProperty.Register("InputValid", typeof(InputValidity), typeof(NoisePlot),
                 new FrameworkPropertyMetadata(InputValidity.InputIsValid,
                                               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                               OnInputValidPropertyChanged)
             );

        private static void OnInputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var plot = source as NoisePlot;

            plot.UpdateLine();
        }

        public InputValidity InputValid
        {
            get
            {
                return (InputValidity)GetValue(InputValidProperty);
            }
            set
            {
                SetValue(InputValidProperty, value);
            }
        }

        public static readonly DependencyProperty OutputValidProperty
            = DependencyProperty.Register("OutputValid", typeof(OutputValidity), typeof(NoisePlot),
                 new FrameworkPropertyMetadata(OutputValidity.OutputIsValid,
                                               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                               OnOutputValidPropertyChanged)
             );

        private static void OnOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var plot = source as NoisePlot;

            plot.UpdateLine();
        }

        public OutputValidity OutputValid
        {
            get
            {
                return (OutputValidity)GetValue(OutputValidProperty);
            }
            set
            {
                SetValue(OutputValidProperty, value);
            }
        }

        public static readonly DependencyProperty RealValueProperty
            = DependencyProperty.Register("RealValue", typeof(double), typeof(NoisePlot),
                 new FrameworkPropertyMetadata(m_minGain,
                                               FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                               OnRealValuePropertyChanged)
             );

        private static void OnRealValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var plot = source as NoisePlot;

            plot.UpdateLine();
        }

        public double RealValue
        {
            get
            {
                return (double)GetValue(RealValueProperty);
            }
            set
            {
                SetValue(RealValueProperty, value);
            }
        }

        public static readonly DependencyProperty LineColorProperty
            = DependencyProperty.Register("LineColor", typeof(System.Windows.Media.Brush), typeof(NoisePlot),
                 new PropertyMetadata(Brushes.Transparent, OnLineColorPropertyChanged));

        /// <summary>
        /// No refresh happens here. A new LineColor or GraphColor appears only on the next
        /// UpdateLine.
        /// </summary>
        private static void OnLineColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public System.Windows.Media.Brush LineColor
        {
            get { return (System.Windows.Media.Brush)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        public static readonly DependencyProperty GraphColorProperty
           = DependencyProperty.Register("GraphColor", typeof(System.Windows.Media.Brush), typeof(NoisePlot),
                new PropertyMetadata(Brushes.Transparent, OnGraphColorPropertyChanged));

        private static void OnGraphColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public System.Windows.Media.Brush GraphColor
        {
            get { return (System.Windows.Media.Brush)GetValue(GraphColorProperty); }
            set { SetValue(GraphColorProperty, value); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Ignores size changes of one unit or less, so small layout jitter does not requeue
            // the update.
            if (Math.Abs(sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width) > 1.0 
                || Math.Abs(sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) > 1.0)
            {
                UpdateLine();
            }
        }

        protected virtual void UpdateLine()
        {
            var plot = this;

            // Maps RealValue into the height minus 14 and then adds 9, keeping a margin at top and
            // bottom. For example, height 114 and RealValue -48 give 100 × 0.5 + 9 = 59, so the
            // top edge sits at y = 55. Values outside the range are not clamped.
            var hi = this.ActualHeight - 14;
            var desiredGain = hi * ((RealValue - m_minGain) / m_gainRange);
            desiredGain += 9;

            // desiredGain is computed now, but the queued action reads ActualHeight and
            // ActualWidth again when it runs.
            this.Dispatcher.BeginInvoke
            (
                new Action(() =>
                {
                    plot.m_polygonPoints.Clear();
                    // The corners extend 3 units past the left, right and bottom edges, so only
                    // the top edge of the stroke shows inside the control.
                    plot.m_polygonPoints.Add(new Point(-3, plot.ActualHeight + 3));
                    plot.m_polygonPoints.Add(new Point(-3, plot.ActualHeight - desiredGain));
                    plot.m_polygonPoints.Add(new Point(plot.ActualWidth + 3, plot.ActualHeight - desiredGain));
                    plot.m_polygonPoints.Add(new Point(plot.ActualWidth + 3, plot.ActualHeight + 3));

                    // Either invalid flag overrides the configured brushes with gray. The checks
                    // skip assignments that would not change anything.
                    if (plot.InputValid != InputValidity.InputIsValid || plot.OutputValid != OutputValidity.OutputIsValid)
                    {
                        if (plot.m_line.Stroke != Brushes.Gray) plot.m_line.Stroke = Brushes.Gray;
                        if (plot.m_line.Fill != Brushes.Gray) plot.m_line.Fill = Brushes.Gray;
                    }
                    else
                    {
                        // When both flags are valid, the bar uses the bound brushes.
                        if (plot.m_line.Stroke != plot.LineColor) plot.m_line.Stroke = plot.LineColor;
                        if (plot.m_line.Fill != plot.GraphColor) plot.m_line.Fill = plot.GraphColor;
                    }

                    plot.m_line.Points = plot.m_polygonPoints;
                }),
                DispatcherPriority.Render,
                null
            );
        }
    }
}
