using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.UtilsLib;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// This abstract control plots a response curve on the parent graph.
    /// The drawing of the line is handed to a <see cref="PlotLine"/>, and redraws
    /// are marshalled onto the control's dispatcher.
    /// </summary>
    public abstract class EQGraphPlot : ContentControl
    {
        /// <summary>
        /// The default <see cref="EQGraphPlotType"/> for EqGraphPlot objects. This plot type determines
        /// the scaling of the y-axis when plotting.
        /// </summary>
        public const EQGraphPlotType DefaultPlotType = EQGraphPlotType.db;

        /// <summary>
        /// Trace source for the EQGraphPlot.
        /// </summary>
        protected static readonly GuiSeverityTraceSource Trace = new GuiSeverityTraceSource("EQGraphPlot");

        /// <summary>
        /// The Max Db Value dependency property definition.
        /// </summary>
        public static readonly DependencyProperty MaxDbValueProperty =
            DependencyProperty.Register(nameof(MaxDbValue), typeof(double), typeof(EQGraphPlot),
                new FrameworkPropertyMetadata(20.0));

        /// <summary>
        /// The Plot Colour dependency property definition.
        /// </summary>
        public static readonly DependencyProperty PlotColourProperty =
            DependencyProperty.Register(nameof(PlotColour), typeof(Brush), typeof(EQGraphPlot),
                new FrameworkPropertyMetadata(Brushes.Transparent, (o, _) => ((EQGraphPlot) o).OnPlotColourChanged()));

        /// <summary>
        /// The Plot Stroke dependency property definition.
        /// </summary>
        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register(nameof(PlotStroke), typeof(Brush), typeof(EQGraphPlot),
                new FrameworkPropertyMetadata(Brushes.Transparent, (o, _) => ((EQGraphPlot) o).OnPlotStrokeChanged()));

        /// <summary>
        /// The Plot Line Dashes dependency property definition.
        /// </summary>
        public static readonly DependencyProperty PlotLineDashesProperty =
            DependencyProperty.Register(nameof(PlotLineDashes), typeof(DoubleCollection), typeof(EQGraphPlot),
                new PropertyMetadata(null, (o, _) => ((EQGraphPlot) o).ApplyPlotLineDashes()));

        /// <summary>
        /// The Plot Type Graph Calc dependency property definition.
        /// </summary>
        public static readonly DependencyProperty PlotTypeProperty =
            DependencyProperty.Register(nameof(PlotType), typeof(EQGraphPlotType), typeof(EQGraphPlot),
                new PropertyMetadata(DefaultPlotType));

        /// <summary>
        /// The Multi Plot Graph Calc dependency property definition.
        /// </summary>
        public static readonly DependencyProperty MultiGraphCalcProperty =
            DependencyProperty.Register(nameof(MultiGraphCalc), typeof(IMultiEQGraphCalc),
                typeof(EQGraphPlot), new FrameworkPropertyMetadata((o, e) =>
                    ((EQGraphPlot) o).OnMultiGraphCalcPropertyChanged(e)));

        /// <summary>
        /// The Horizontal Margin dependency property definition.
        /// </summary>
        public static readonly DependencyProperty HorizontalMarginProperty =
            DependencyProperty.Register(nameof(HorizontalMargin), typeof(double), typeof(EQGraphPlot),
                new PropertyMetadata(0.0, (o, _) => ((EQGraphPlot) o).OnHorizontalMarginChanged()));

        /// <summary>
        /// The Plot Line Thickness dependency property definition.
        /// </summary>
        public static readonly DependencyProperty PlotLineThicknessProperty =
            DependencyProperty.Register(nameof(PlotLineThickness), typeof(double), typeof(EQGraphPlot),
                new PropertyMetadata(1.0, (o, _) => ((EQGraphPlot) o).OnPlotLineThicknessChanged()));

        /// <summary>
        /// The Use Default Plot Stroke dependency property definition.
        /// </summary>
        public static readonly DependencyProperty UseDefaultPlotStrokeProperty =
            DependencyProperty.Register(nameof(UseDefaultPlotStroke), typeof(bool), typeof(EQGraphPlot),
                new PropertyMetadata(false));

        /// <summary>
        /// The maximum plotted value, in decibels.
        /// </summary>
        public double MaxDbValue
        {
            get => (double) GetValue(MaxDbValueProperty);
            set => SetValue(MaxDbValueProperty, value);
        }

        /// <summary>
        /// The fill <see cref="Brush"/> of the Plot.
        /// </summary>
        public Brush PlotColour
        {
            get => (Brush) GetValue(PlotColourProperty);
            set => SetValue(PlotColourProperty, value);
        }

        /// <summary>
        /// Called when <see cref="PlotColourProperty"/> changes.
        /// </summary>
        private void OnPlotColourChanged()
        {
            ReapplyPlotLineColours();
        }

        /// <summary>
        /// The stroke <see cref="Brush"/> of the Plot.
        /// </summary>
        public Brush PlotStroke
        {
            get => (Brush) GetValue(PlotStrokeProperty);
            set => SetValue(PlotStrokeProperty, value);
        }

        /// <summary>
        /// Called when <see cref="PlotStrokeProperty"/> changes.
        /// </summary>
        private void OnPlotStrokeChanged()
        {
            ReapplyPlotLineColours();
        }

        /// <summary>
        /// Applies <see cref="PlotLineDashes"/> to the plot line as a dash style.
        /// </summary>
        private void ApplyPlotLineDashes()
        {
            Line?.SetDashStyle(PlotLineDashes != null ? new DashStyle {Dashes = PlotLineDashes} : null);
        }

        /// <summary>
        /// The dashing <see cref="DoubleCollection"/> that will be applied to the EqGraphPlot's geometry stroke.
        /// </summary>
        public DoubleCollection PlotLineDashes
        {
            get => (DoubleCollection) GetValue(PlotLineDashesProperty);
            set => SetValue(PlotLineDashesProperty, value);
        }

        /// <summary>
        /// The <see cref="EQGraphPlotType"/> of the plot.
        /// </summary>
        public EQGraphPlotType PlotType
        {
            get => (EQGraphPlotType) GetValue(PlotTypeProperty);
            set => SetValue(PlotTypeProperty, value);
        }

        /// <summary>
        /// Called when <see cref="MultiGraphCalcProperty"/> changes.
        /// </summary>
        protected virtual void OnMultiGraphCalcPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Stays 0 when there was no previous calc, so a first assignment always passes the
            // function-count check below.
            var oldNumFunctions = 0;

            if (args.OldValue is IMultiEQGraphCalc oldCalc)
            {
                // Unsubscribe before subscribing the new calc, so that a replaced calc no longer
                // pushes updates into this control.
                oldCalc.GraphChanged -= MultiGraphCalc_GraphChanged;
                oldNumFunctions = oldCalc.NumFunctions;
            }

            if (MultiGraphCalc != null)
            {
                MultiGraphCalc.GraphChanged += MultiGraphCalc_GraphChanged;

                // only recalculate values cache if the new graph has at least as many functions
                if (MultiGraphCalc.NumFunctions >= oldNumFunctions)
                {
                    RefreshValuesCacheFromGraphCalc();
                }
            }

            // Runs whether or not the cache was refreshed, including when the calc is cleared to
            // null, which makes GetPlotPoints return an empty list.
            RedrawLine();
        }

        /// <summary>
        /// The <see cref="IMultiEQGraphCalc"/> from which we will derive our plot values.
        /// </summary>
        public IMultiEQGraphCalc MultiGraphCalc
        {
            get => (IMultiEQGraphCalc) GetValue(MultiGraphCalcProperty);
            set => SetValue(MultiGraphCalcProperty, value);
        }

        /// <summary>
        /// The amount of horizontal margin to place between the min & max x-values of the plot.
        /// </summary>
        public double HorizontalMargin
        {
            get => (double) GetValue(HorizontalMarginProperty);
            set => SetValue(HorizontalMarginProperty, value);
        }

        /// <summary>
        /// Called when HorizontalMarginProperty changes.
        /// </summary>
        protected virtual void OnHorizontalMarginChanged()
        {
            RedrawLine();
        }

        /// <summary>
        /// The plot line thickness.
        /// </summary>
        public double PlotLineThickness
        {
            get => (double) GetValue(PlotLineThicknessProperty);
            set => SetValue(PlotLineThicknessProperty, value);
        }

        /// <summary>
        /// Called when PlotLineThicknessProperty changes.
        /// </summary>
        protected virtual void OnPlotLineThicknessChanged()
        {
            ApplyPlotLineThickness();
        }

        /// <summary>
        /// Whether the stroke uses <see cref="PlotStroke"/> rather than <see cref="PlotColour"/>.
        /// </summary>
        public bool UseDefaultPlotStroke
        {
            get => (bool) GetValue(UseDefaultPlotStrokeProperty);
            set => SetValue(UseDefaultPlotStrokeProperty, value);
        }

        /// <summary>
        /// Called when <see cref="C:FrameworkElement.IsEnabledChanged"/> is invoked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            RedrawLine();
        }

        /// <summary>
        /// The plot line.
        /// </summary>
        protected PlotLine Line { get; }

        /// <summary>
        /// Evaluates whether to insert a 'fat point' into the geometry line at 
        /// (-2, plotDisplayCentreY) and a 'spool' point into the points list at 
        /// (-2, calculatedFirstYPoint) in order to paint a more aesthetically 
        /// pleasing line
        /// </summary>
        protected virtual bool ShouldAddSpecialPoints => true;

        /// <summary>
        /// Synchronisation object.
        /// </summary>
        protected object Lock => syncObject;

        /// <summary>
        /// EQGraphPlot constructor.
        /// </summary>
        protected EQGraphPlot()
        {
            // Hit testing and focus are turned off because the plot is drawn over the graph and
            // must not take input from it.
            Focusable = false;

            Line = new PlotLine();
            Content = Line;

            // Redraws on visibility and enabled changes are needed because BuildLine skips the
            // work while the control is hidden or disabled, so the line would otherwise stay out
            // of date once it is shown again.
            IsVisibleChanged += OnIsVisibleChanged;
            Loaded += OnLoaded;
            IsEnabledChanged += OnIsEnabledChanged;

            IsHitTestVisible = false;
            // The special points are drawn at x = -2 and at ActualWidth + 2, outside the control,
            // so clipping keeps them from showing.
            ClipToBounds = true;
        }

        /// <summary>
        /// Invoked when <see cref="C:IsVisible"/> changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            RedrawLine();
        }

        /// <summary>
        /// Invoked on <see cref="C:UserControl.Loaded"/>. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            ReapplyPlotLineColours();
        }

        /// <summary>
        /// Invoked when the graph calc changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiGraphCalc_GraphChanged(object sender, GraphUpdateEventArgs e)
        {
            // Redraws only when the values actually moved; the refresh returns false when every
            // value is within 0.1 of the cached one.
            InvokeOnDispatcher(() =>
            {
                // Subclasses use this filter to ignore updates for curves they do not plot.
                if (ShouldProcessGraphUpdate(e) && RefreshValuesCacheFromGraphCalc())
                {
                    RedrawLine();
                }
            });
        }

        /// <summary>
        /// We will only refresh the values from the graph calc if this method returns true.
        /// </summary>
        protected virtual bool ShouldProcessGraphUpdate(GraphUpdateEventArgs graphUpdateEventArgs)
        {
            return true;
        }

        /// <summary>
        /// Reevaluates and sets the curve values.
        /// </summary>
        protected bool RefreshValuesCacheFromGraphCalc()
        {

            var hasChanged = false;

            // The cache is written here and read in BuildLine under the same lock. GraphChanged
            // may be raised off the UI thread.
            lock (Lock)
            {
                var graphCalc = MultiGraphCalc;

                if (graphCalc != null)
                {
                    var newValues = GetPlotValuesArray(graphCalc);

                    // The first fill always counts as a change, and so does a change in point
                    // count. Otherwise values count as unchanged when they are within 0.1 of each
                    // other, so tiny shifts cause no redraw.
                    hasChanged
                        = plotValues == null
                        || newValues.Length != plotValues.Length
                        || !newValues.SequenceEqual(plotValues, new DoubleEqualityComparer(0.1));

                    if (hasChanged)
                    {
                        plotValues = newValues;
                    }
                }
            }

            return hasChanged;
        }

        private sealed class DispatcherAction
        {
            public Action action;

            /// <summary>
            /// Executes the action, tracing any exception it throws.
            /// </summary>
            internal void Execute()
            {
                // Queued actions run with no caller to see an exception, so errors are traced
                // rather than let through to the dispatcher.
                try
                {
                    action.Invoke();
                }
                catch (Exception ex)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                }
            }
        }

        private void InvokeOnDispatcher(Action action)
        {
            var dispatcherAction = new DispatcherAction {action = action};

            // On the UI thread the action runs at once and exceptions reach the caller. From other
            // threads it is queued at Render priority and exceptions are only traced.
            if (Dispatcher.CheckAccess())
            {
                dispatcherAction.action();
            }
            else
            {
                Dispatcher.BeginInvoke((Action) dispatcherAction.Execute, DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Redraws the line on the dispatcher thread.
        /// </summary>
        protected void RedrawLine()
        {
            InvokeOnDispatcher(BuildLine);
        }

        /// <summary>
        /// Converts the cached plot values into a list of display points.
        /// </summary>
        /// <returns></returns>
        private List<Point> GetPlotPoints()
        {
            var points = new List<Point>();

            var graphCalc = MultiGraphCalc;

            if (graphCalc == null)
            {
                return points;
            }

            var margin = HorizontalMargin;

            // Example: ActualHeight 201 gives middle 100, the y of the 0 value line.
            var middle = (ActualHeight - 1) / 2; // -1 as graph actually stops being drawn halfway through the last pixel

            var usableHeight = middle - margin;

            // Phase plots use ±180 as the full scale; every other plot type uses MaxDbValue.
            var max = PlotType == EQGraphPlotType.phase ? 180 : MaxDbValue;

            // Widens the scale so MaxDbValue lands margin pixels inside the edge. Example: middle
            // 100, margin 10 and max 20 give 100 * 20 / 90 ≈ 22.2, so 20 dB maps to y = 10.
            max = middle * max / usableHeight;

            //insert additional two points corresponding to the fat start line.
            if (ShouldAddSpecialPoints)
            {
                // Starts the shape on the centre line, then rises to the first value. The closing
                // points below return to the centre, so a filled curve is closed against the 0
                // line.
                points.Add(new Point(-2, middle));
                // Requires plotValues to have at least one element.
                points.Add(new Point(-2, ToDisplayY(plotValues[0], middle, max)));
            }

            var numPoints = graphCalc.NumPoints;

            // Indices of the 20 Hz and 20 kHz points. Equal indices would make the step below
            // divide by zero.
            var startIndex = (int) graphCalc.GetPoint(20);
            var endIndex = (int) graphCalc.GetPoint(20000);

            // Spreads the 20 Hz to 20 kHz points evenly over the width inside both margins.
            // Example: width 400, margin 10 and indices 5 to 195 give 380 / 190 = 2 px per point.
            var step = (ActualWidth - margin * 2) / (endIndex - startIndex);

            //pre 20Hz marker
            for (var i = 0; i < startIndex; i++)
            {
                // Points below 20 Hz continue leftwards from the margin at the same spacing, so
                // they fall into the left margin or off the control.
                points.Add(new Point(margin - (startIndex - i) * step, ToDisplayY(plotValues[i], middle, max)));
            }

            var position = 0;

            //20Hz to 20kHz
            for (var i = startIndex; i <= endIndex; i++)
            {
                var x = margin + position * step;
                points.Add(new Point(x, ToDisplayY(plotValues[i], middle, max)));
                position++;
            }

            //20kHz to Nyquist
            for (var i = endIndex + 1; i < numPoints; i++)
            {
                // Points above 20 kHz carry on at the same spacing to the right of the margin,
                // where they are clipped.
                var x = margin + position * step;
                points.Add(new Point(x, ToDisplayY(plotValues[i], middle, max)));
                position++;
            }

            //finish off the plot line until the end of the window (width)
            points.Add(new Point(ActualWidth + 2, ToDisplayY(plotValues[numPoints - 1], middle, max)));

            //complete the line geo
            points.Add(new Point(ActualWidth + 2, middle));

            return points;
        }

        /// <summary>
        /// Reapplies the plot line colours.
        /// </summary>
        protected void ReapplyPlotLineColours()
        {
            ApplyPlotLineColours();
        }

        /// <summary>
        /// Reapplies the plot line colours. To be called explicitly by derived types, or when Plot Colours change.
        /// </summary>
        protected abstract void ApplyPlotLineColours();

        /// <summary>
        /// Applies the plot line thickness to the plot line.
        /// </summary>
        private void ApplyPlotLineThickness()
        {
            Line.SetStrokeThickness(PlotLineThickness);
        }

        /// <summary>
        /// Called when the render size changes.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Size changes of one pixel or less per axis cause no redraw, which avoids rebuilding
            // for layout jitter.
            const int tollerance = 1;

            if (Math.Abs(sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width) > tollerance ||
                Math.Abs(sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) > tollerance)
            {
                RedrawLine();
            }
        }

        /// <summary>
        /// Determines the display y coordinate of a value, relative to the centre y axis.
        /// </summary>
        /// <param name="gain"></param>
        /// <param name="middle"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static double ToDisplayY(double gain, double middle, double max)
        {
            // Values are clamped to 125% of full scale. The curve can pass the edge a little, but
            // it cannot produce very large coordinates.
            var limit = max * 1.25;
            if (gain > limit) gain = limit;
            else if (gain < -limit) gain = -limit;
            // Positive values go up, because WPF y grows downward. Example: middle 100, max 20 and
            // gain 10 give y = 50.
            return middle - gain * middle / max;
        }

        /// <summary>
        /// Builds the plot points and sets them as the line geometry.
        /// </summary>
        private void BuildLine()
        {
            lock (Lock)
            {
                // While hidden or disabled the existing geometry is left untouched. The visibility
                // and enabled handlers redraw once the control is shown again.
                if (IsEnabled && IsVisible)
                {
                    var points = new List<Point>();

                    // With no cached values, an empty geometry is set, which clears the line.
                    if (plotValues != null)
                    {
                        points = GetPlotPoints();
                    }

                    Line.SetNewLineGeometry(points);
                }
            }
        }

        /// <summary>
        /// In classes derived from this class, return the double[] values to plot.
        /// </summary>
        protected abstract double[] GetPlotValuesArray(IMultiEQGraphCalc multiGraphCalc);

        private double[] plotValues;

        private readonly object syncObject = new object();
    }
}
