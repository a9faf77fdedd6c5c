using System;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A custom control that plots a graph given the appropriate EQGraphCalc.
    /// </summary>
    public class GraphPlot : ContentControl
    {
	    /// <summary>
	    /// Shared trace source for every GraphPlot; used to log failures in the calc update and in
	    /// marshalled renders.
	    /// </summary>
	    private static readonly SeverityTraceSource s_trace = SeverityTraceSource.RebuildNode<GraphPlot>(true);

        #region Class members
        /// <summary>
        /// Minimum number of points the plot should have
        /// </summary>
        public const int MinimumPlotPointCount = 3;

        /// <summary>
        /// Default type of plot this control shows
        /// </summary>
        public const EQGraphPlotType DefaultPlotType = EQGraphPlotType.MAGNITUDE_DECIBELS;

        /// <summary>
        /// Array of plot values
        /// </summary>
        double[] _plotValueArray;

        /// <summary>
        /// Aliased polyline
        /// </summary>
        readonly Polyline _plotLine;

        /// <summary>
        /// Points in the plot
        /// </summary>
        readonly PointCollection _plotPoints = new PointCollection();

        /// <summary>
        /// Used to lock the Graph Params so that events are thread safe
        /// </summary>
        readonly object _dataAccessLock = new object();

        /// <summary>
        /// Updated by multi calc EQ
        /// useUnclippedCalcValue argument of GetSinglePlotValueArray
        /// </summary>
        bool _useUnclippedCalcValue = true;
        #endregion Class members

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphPlot"/> class.
        /// </summary>
        public GraphPlot()
        {
            // The stroke starts transparent and gets its colour from SetPlotColour once there is
            // data to draw.
            _plotLine = new Polyline()
            {
                Stroke = Brushes.Transparent,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeThickness = 1
            };

            Content = _plotLine;
            Focusable = false;

            // A disabled plot draws nothing (see UpdatePlotData), so the enable state needs a
            // redraw.
            this.IsEnabledChanged += OnIsEnabledChanged;
        }
        #endregion Constructor


        #region Dependency Properties
        /// <summary>
        /// DependencyProperty for <see cref="PlotStroke" /> property.
        /// </summary>
        public static readonly DependencyProperty PlotStrokeProperty = DependencyProperty.Register(
            "PlotStroke", typeof(Brush), typeof(GraphPlot));

        /// <summary>
        /// Gets or sets the plot stroke.
        /// </summary>
        /// <value>The plot stroke.</value>
        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }


        /// <summary>
        /// DependencyProperty for <see cref="PlotType" /> property.
        /// </summary>
        public static readonly DependencyProperty PlotTypeProperty = DependencyProperty.Register(
            "PlotType", typeof(EQGraphPlotType), typeof(GraphPlot),
            new PropertyMetadata(DefaultPlotType));

        /// <summary>
        /// Gets or sets the type of plot this instance is displaying.
        /// </summary>
        /// <value>The type of the plot.</value>
        public EQGraphPlotType PlotType
        {
            get { return (EQGraphPlotType)GetValue(PlotTypeProperty); }
            set { SetValue(PlotTypeProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="IsMasterPlot" /> property.
        /// </summary>
        public static readonly DependencyProperty IsMasterPlotProperty = DependencyProperty.Register(
            "IsMasterPlot", typeof(bool), typeof(GraphPlot),
            new FrameworkPropertyMetadata(false, (o, a) =>
            {
                ((GraphPlot)o).OnIsMasterPlotChanged(a);
            }));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is the master plot.
        /// </summary>
        /// <value><c>true</c> if this instance is a master plot; otherwise, <c>false</c>.</value>
        public bool IsMasterPlot
        {
            get { return (bool)GetValue(IsMasterPlotProperty); }
            set { SetValue(IsMasterPlotProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="IsOverallPlot" /> property.
        /// </summary>
        public static readonly DependencyProperty IsOverallPlotProperty = DependencyProperty.Register(
            "IsOverallPlot", typeof(bool), typeof(GraphPlot),
            new FrameworkPropertyMetadata(false, (o, a) =>
                                                     {
                                                         ((GraphPlot)o).OnIsOverallPlotChanged(a);
                                                     }));

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GraphPlot"/> is overall plot.
        /// </summary>
        /// <value><c>true</c> if this instance is overall plot; otherwise, <c>false</c>.</value>
        public bool IsOverallPlot
        {
            get { return (bool)GetValue(IsOverallPlotProperty); }
            set { SetValue(IsOverallPlotProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="GraphIndex" /> property.
        /// </summary>
        public static readonly DependencyProperty GraphIndexProperty = DependencyProperty.Register(
            "GraphIndex", typeof(int), typeof(GraphPlot));

        /// <summary>
        /// Gets or sets the index of the instance in multigraph calc.
        /// </summary>
        /// <value>The index of the instance in multigraph calc.</value>
        public int GraphIndex
        {
            get { return (int)GetValue(GraphIndexProperty); }
            set { SetValue(GraphIndexProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="MultiGraphCalc" /> property.
        /// </summary>
        public static readonly DependencyProperty MultiGraphCalcProperty = DependencyProperty.Register(
            "MultiGraphCalc", typeof(MultiEQGraphCalc), typeof(GraphPlot),
            new FrameworkPropertyMetadata(
            (o, e) =>
            {
                ((GraphPlot)o).MultiGraphCalcChanged();
            }));

        /// <summary>
        /// Gets or sets the calc.
        /// </summary>
        /// <value>The calc.</value>
        public MultiEQGraphCalc MultiGraphCalc
        {
            get { return (MultiEQGraphCalc)GetValue(MultiGraphCalcProperty); }
            set { SetValue(MultiGraphCalcProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="IsOverlaidWithThumbs" /> property.
        /// </summary>
        public static readonly DependencyProperty IsOverlaidWithThumbsProperty = DependencyProperty.Register(
            "IsOverlaidWithThumbs", typeof(bool), typeof(GraphPlot),
            new FrameworkPropertyMetadata(true,
            (o, e) =>
            {
                ((GraphPlot)o).OnIsOverlaidWithThumbsChanged();
            }));

        /// <summary>
        /// Gets or sets a value indicating whether plot is overlaid with thumbs.
        /// </summary>
        /// <value><c>true</c> if this instance is overlaid with thumbs; otherwise, <c>false</c>.</value>
        public bool IsOverlaidWithThumbs
        {
            get { return (bool)GetValue(IsOverlaidWithThumbsProperty); }
            set { SetValue(IsOverlaidWithThumbsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="GraphParams" /> property.
        /// </summary>
        public static readonly DependencyProperty GraphParamsProperty = DependencyProperty.Register(
            "GraphParams", typeof(EQGraphValueEventArgs), typeof(GraphPlot),
            new FrameworkPropertyMetadata(
            (o, e) =>
            {
                ((GraphPlot)o).OnGraphParamsChanged();
            }));

        /// <summary>
        /// Gets or sets the graph params.
        /// </summary>
        /// <value>The graph params.</value>
        public EQGraphValueEventArgs GraphParams
        {
            get { return (EQGraphValueEventArgs)GetValue(GraphParamsProperty); }
            set { SetValue(GraphParamsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="PointCount" /> property.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(
            "PointCount", typeof(int), typeof(GraphPlot), new FrameworkPropertyMetadata(MinimumPlotPointCount)
            {
                PropertyChangedCallback = (o, a) =>
                    {
                        ((GraphPlot)o).OnPointCountChanged();
                    }
            });


        /// <summary>
        /// Gets or sets the number of points in plot.
        /// </summary>
        /// <value>The number of points in the plot.</value>
        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
            set { SetValue(PointCountProperty, value); }
        }
        #endregion Dependency Properties

        #region Event Handlers

        /// <summary>
        /// Called when the master plot flag changes - updates the visibility.
        /// </summary>
        private void OnIsMasterPlotChanged(DependencyPropertyChangedEventArgs e)
        {
            OverallMasterPLotControl();
        }

        /// <summary>
        /// Called when the overall plot flag changes - updates the visibility.
        /// </summary>
        private void OnIsOverallPlotChanged(DependencyPropertyChangedEventArgs e)
        {
            OverallMasterPLotControl();
        }

        /// <summary>
        /// Called when [attached to MultiGraphCalc].
        /// </summary>
        private void MultiGraphCalcChanged()
        {
            MultiEQGraphCalc calc = MultiGraphCalc;
            if (calc != null)
            {
                // The handler is added each time a calc is set and never removed, so the old calc
                // keeps raising GraphChanged into this control.
                calc.GraphChanged += MultiGraphCalc_GraphChanged;
            }
        }


        /// <summary>
        /// Called when [graph parameters changed].
        /// </summary>
        private void OnGraphParamsChanged()
        {
            UpdateWithGraphParams();
        }

        /// <summary>
        /// Called when [point count changed].
        /// </summary>
        private void OnPointCountChanged()
        {
            // A count equal to the minimum of three does not redraw.
            if (PointCount > MinimumPlotPointCount)
            {
                ReRender();
            }
        }

        /// <summary>
        /// Renders once more when IsEnabled changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ReRender();
        }

        /// <summary>
        /// Makes an overall master plot visible when it is overlaid with thumbs
        /// </summary>
        private void OverallMasterPLotControl()
        {
            // This only ever makes the plot visible; no branch hides it.
            if (IsOverallPlot && IsOverlaidWithThumbs && IsMasterPlot)
            {
                Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Called when [overlaid with thumbs changed].
        /// </summary>
        private void OnIsOverlaidWithThumbsChanged()
        {
            SetStrokeThicknessSize();
            OverallMasterPLotControl();
            ReRender();
        }

        /// <summary>
        /// Sets the size of the stroke thickness.
        /// </summary>
        private void SetStrokeThicknessSize()
        {
            // The thicker line is used when the plot shares its area with thumbs.
            int newValue = IsOverlaidWithThumbs ? 2 : 1;
            if ((int)_plotLine.StrokeThickness != newValue)
            {
                _plotLine.StrokeThickness = newValue;
            }
        }
        /// <summary>
        /// Runs the callback on the dispatcher thread
        /// </summary>
        /// <param name="callback"></param>
        private void SynchronisedDispatcherInvoke(Action callback)
        {
            // On the UI thread the callback runs at once and any exception reaches the caller;
            // off-thread it is queued and exceptions are only traced.
            if (Dispatcher.CheckAccess())
            {
                callback();
                return;
            }
            // Render priority lets queued redraws run before the next frame is drawn.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(
                () =>
                    {
                        try
                        {
                            callback();
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                        }
                    }));
        }

        /// <summary>
        /// Updates with new MM graph calc params.
        /// </summary>
        private void UpdateWithGraphParams()
        {
            EQGraphValueEventArgs graphParams = GraphParams;

            if (graphParams != null)
            {
                UpdateMultiGraphCalc(graphParams);
            }
        }

        /// <summary>
        /// Updates the EQ graph calc.
        /// </summary>
        /// <param name="graphParameters">The graph parameters.</param>
        private void UpdateMultiGraphCalc(EQGraphValueEventArgs graphParameters)
        {
            try
            {
                // The calc is updated under the same lock that guards reading the plot values, so
                // an update cannot interleave with a download or a redraw.
                lock (_dataAccessLock)
                {
                    MultiEQGraphCalc calc = MultiGraphCalc;
                    if (calc != null)
                    {
                        calc.Update(GraphIndex, graphParameters);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateGraphCalc: {0}", ex);
            }
        }

        /// <summary>
        /// Handles (@)event that controls when to redraw it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="GraphUpdateEventArgs" /> instance containing the event data.</param>
        private void MultiGraphCalc_GraphChanged(object sender, GraphUpdateEventArgs e)
        {
            // Raised off the UI thread, the dependency properties below cannot be read there.
            if (!Dispatcher.CheckAccess())
            {
                SynchronisedDispatcherInvoke(() => MultiGraphCalc_GraphChanged(sender, e));
                return;
            }
            // pass parameters only when the changed item of multi calc is the same as the calc represented by the control
            int changedItemIndex;
            // The master plot redraws for every change; other plots redraw only when the event
            // names no index or names their own GraphIndex.
            if (!IsMasterPlot && e.GetIndex(out changedItemIndex) && changedItemIndex != GraphIndex)
            {
                return;
            }
            DownlaodPlotData();
            ReRender();
        }

        /// <summary>
        /// Downlaods the plot data.
        /// </summary>
        private void DownlaodPlotData()
        {
            lock (_dataAccessLock)
            {
                MultiEQGraphCalc calc = MultiGraphCalc;
                if (calc == null)
                {
                    return;
                }
                if (IsMasterPlot)
                {
                    bool isNotOverallPlot = !IsOverallPlot;
                    // The first argument is true for a master plot that is not the overall plot.
                    _plotValueArray = calc.GetPlotValueArray(isNotOverallPlot, PlotType);
                }
                else
                {

                    // Single plots always ask for decibel magnitude whatever PlotType says, and
                    // the call also sets _useUnclippedCalcValue, which decides the fill.
                    _plotValueArray = calc.GetSinglePlotValueArray(GraphIndex, out _useUnclippedCalcValue,
                                                                   EQGraphPlotType.MAGNITUDE_DECIBELS);
                }
            }
        }
        #endregion Event Handlers

        #region Private methods
        /// <summary>
        /// calls rendering by using dispatcher
        /// </summary>
        private void ReRender()
        {
            SynchronisedDispatcherInvoke(UpdatePlotData);
        }

        /// <summary>
        /// Calculates the plot points.
        /// </summary>
        private void CalculatePlotPoints()
        {
            MultiEQGraphCalc _multiGraphCalc = MultiGraphCalc;
            if (_multiGraphCalc == null)
            {
                return;
            }

            // With thumbs, 11 px is reserved on each edge for the slider; otherwise 1 px.
            int middleGap = IsOverlaidWithThumbs ? 11 : 1;

            // Vertical centre of the plot area, which is the zero line; the 1 subtracted keeps the
            // curve inside the last pixel row.
            double middleActualHeight = (ActualHeight - 1) / 2;
            double maxActualHeight = 0;
            if (IsOverlaidWithThumbs)
            {
                maxActualHeight = (middleActualHeight - middleGap); // reserve 11px for slider at top and bottom
            }

            // Full scale from the centre to the edge is 20 for decibels and 180 for degrees of
            // phase.
            double maxDy = PlotType == EQGraphPlotType.PHASE_DEGREES ? 180 : 20;
            if (maxActualHeight > 0)
            {
                // The scale is stretched so full scale lands at the thumb margin. Example: height
                // 201 gives a middle of 100 and a usable height of 89, so 20 dB becomes 100*20/89,
                // about 22.5.
                maxDy = middleActualHeight * maxDy / maxActualHeight;
            }
            if (!IsOverallPlot)
            {
                    // Non-overall plots start with two points at x=-2, off the left edge, dropping
                    // from the zero line to the first value so that the fill closes against the
                    // centre.
                    _plotPoints.Add(new Point(-2, middleActualHeight));
                    _plotPoints.Add(new Point(-2, Scale(_plotValueArray[0], middleActualHeight, maxDy)));
            }

            // Indexes of the 20 Hz and 20 kHz points; the 20 Hz to 20 kHz span fills the width
            // between the gaps, and the points outside it are placed beyond the edges.
            int leftPlotCount = (int)_multiGraphCalc.GetPoint(20);
            int rightPlotCount = (int)_multiGraphCalc.GetPoint(20000);
            // gaps left & right for slider
            double deltaWidth = (ActualWidth - middleGap * 2) / (rightPlotCount - leftPlotCount);
            int i;
            for (i = 0; i < leftPlotCount; i++)
            {
                    // Points below 20 Hz get negative x offsets and sit left of the gap.
                    _plotPoints.Add(new Point(middleGap - (leftPlotCount - i) * deltaWidth, Scale(_plotValueArray[i], middleActualHeight, maxDy)));
            }

            double width;
            int x = 0;
            for (int freq = leftPlotCount; freq <= rightPlotCount; freq++)
            {
                width = middleGap + x * deltaWidth;
                _plotPoints.Add(new Point(width, Scale(_plotValueArray[freq], middleActualHeight, maxDy)));
                x++;
            }

            // Points above 20 kHz keep the same spacing and run past the right edge.
            for (int freq = rightPlotCount + 1; freq < PointCount; freq++)
            {
                width = middleGap + x * deltaWidth;
                _plotPoints.Add(new Point(width, Scale(_plotValueArray[freq], middleActualHeight, maxDy)));
                x++;
            }
            // The curve is closed off-screen at x = ActualWidth + 2, back to the zero line, to
            // match the start of the path.
            _plotPoints.Add(new Point(ActualWidth + 2, Scale(_plotValueArray[PointCount - 1], middleActualHeight, maxDy)));
            _plotPoints.Add(new Point(ActualWidth + 2, middleActualHeight));
        }

        /// <summary>
        /// Handles the colouring of the plot - when the control is only used to show overall plot or if it plots only a signle curve
        /// </summary>
        private void SetPlotColour()
        {

            if (IsOverlaidWithThumbs)
            {
                // The master plot is drawn white over the thumbs; other plots use their own
                // PlotStroke.
                _plotLine.Stroke = IsMasterPlot ? Brushes.White : PlotStroke;
            }
            else
            {
                _plotLine.Stroke = Foreground;
            }
            // The overall master curve is never filled; other plots are filled only when the calc
            // reported unclipped values.
            if (IsOverallPlot && IsMasterPlot)
            {
                _plotLine.Fill = null;
            }
            else if (_useUnclippedCalcValue && _plotLine.Fill != Foreground)
            {
                _plotLine.Fill = Foreground;
            }
            else if (!_useUnclippedCalcValue && _plotLine.Fill != null)
            {
                _plotLine.Fill = null;
            }
        }

        /// <summary>
        /// Scales the specified y.
        /// </summary>
        /// <param name="dB">The dB value.</param>
        /// <param name="plotMiddleActualHeight">Height of the plot middle actual.</param>
        /// <param name="maxDy">The maximum dy.</param>
        /// <returns>the scalled value in pixels</returns>
        private static double Scale(double dB, double plotMiddleActualHeight, double maxDy)
        {
            // Values are clamped to 110% of full scale, so a curve beyond range runs just past the
            // edge and no further.
            double maxHeight = maxDy * 1.1; // 10% more to fit in graph
            if (dB > maxHeight)
            {
                dB = maxHeight;
            }
            else if (dB < -maxHeight)
            {
                dB = -maxHeight;
            }
            // Positive values move upward because screen y grows downward. Example: middle 100 and
            // maxDy 20 put 10 dB at y=50 and -10 dB at y=150.
            return (plotMiddleActualHeight - ((dB * plotMiddleActualHeight) / maxDy));
        }

        /// <summary>
        /// Creates the plot line (if necessary) and sets the attributes. If the plot
        /// has no values, then the Points property is cleared.
        /// </summary>
        private void UpdatePlotData()
        {
            bool lockTaken = false;

            try
            {
                // The overload that reports lockTaken lets the finally block release only a lock
                // that was actually entered.
                Monitor.Enter(_dataAccessLock, ref lockTaken);
                // The points are always cleared, so a missing value array or a disabled control
                // leaves an empty line.
                _plotPoints.Clear();

                if (_plotValueArray != null && IsEnabled)
                {
                    CalculatePlotPoints();
                    SetPlotColour();
                }

                // The same collection object is assigned on every pass.
                _plotLine.Points = _plotPoints;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_dataAccessLock);
            }
        }

        /// <summary>
        /// Called when the <see cref="E:System.Windows.FrameworkElement.RenderSizeChanged"></see> event occurs.
        /// </summary>
        /// <param name="sizeInfo">Information about the old and new sizes.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            
            // Check that size has updated, 99% of the time it is gonna be width
            if ((Math.Abs(sizeInfo.PreviousSize.Width - sizeInfo.NewSize.Width) > 1) || // detect width change
               (Math.Abs(sizeInfo.PreviousSize.Height - sizeInfo.NewSize.Height) > 1))  //detect height change
            {
                ReRender();
            }
        }
        #endregion Private methods
    }
}
