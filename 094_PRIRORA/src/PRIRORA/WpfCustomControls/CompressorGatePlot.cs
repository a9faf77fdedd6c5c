namespace PRIRORA.WpfCustomControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using PRIRORA.DisplayUtils;

    /// <summary>
    /// The CompressorGatePlot is a UI control that renders a plot graph
    /// using polyline shape.
    /// And also inherits from <see cref="Plot"/> abstract only to ensure the
    /// control has a "Content" element to attach visualizations to. 
    /// This Content object, that is a polyline, will be updated everytime
    /// the <see cref="GraphCalc"/> (rendering buffer) has changes. The design
    /// philosophy here is to reuse the same line to form related graphs.
    /// There are three kind of graph, depending on the bool <see cref="Plot.IsEnabled"/>:
    /// - When the IsEnabled is false, the polyline won't be filled
    /// - When the IsEnabled is true and <see cref="Plot.Foreground"/> is not transparent,
    /// the polyline will fill all under the line with the color of the Foreground, this could be used
    /// as "continuous meter" where we need to have an area meter
    /// - When the IsEnabled is true and <see cref="Plot.Foreground"/> is transparent,
    /// only the line itself is drawn
    /// </summary>
    public class CompressorGatePlot : Plot
    {
        #region Variables

        /// <summary>
        /// The minimum points to plot.  Avoids render glitch when too few data points are available.
        /// </summary>
        public const int MinPlotPoints = 4;

        /// <summary>
        /// Default VU/RMS value that will display on the left edge of the Y axis when plotting Compressor Gate envelope.
        /// </summary>
        public const double DefaultYAxisDbRange = 80.0;

        /// <summary>
        /// Stores the plot values obtained from the graph calc
        /// </summary>
        double[] valuesLocal;

        /// <summary>
        /// Stores the polyline instance
        /// </summary>
        readonly Polyline polyline;

        /// <summary>
        /// Stores the points for the polyline
        /// </summary>
        readonly PointCollection plotPoints = new PointCollection();

        #endregion

        #region Constructor
        
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public CompressorGatePlot()
        {
            // Round caps and joins keep the ends of a short line or of small dots from looking
            // clipped at the corners.
            this.polyline = new Polyline()
            {
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
            };

            // set the polyline stroke color to be as specified in
            // the PlotStroke
            this.polyline.SetBinding(Shape.StrokeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(PlotStrokeProperty),
            });

            // Both run before Content is set so the polyline already has its thickness and fill
            // binding when it is first shown.
            UpdateStrokeThickness();
            UpdateFill();

            // apply polyline content to the Content Control
            this.Content = this.polyline;

            // ensure the control revaluates the drawing condition
            // when visibility change or when enable state change
            this.IsEnabledChanged += OnIsEnabledChanged;
            // Becoming visible re-reads the width, since the point count may be stale after a
            // layout pass made while hidden.
            this.IsVisibleChanged += OnIsVisibleChanged;

            // ensure the graph calc is listened to only while loaded
            // to decrease calculation overhead
            this.Loaded += OnLoaded;
            // Unloaded detaches from the graph calc so a control leaving the tree is not kept
            // alive or redrawn by its events.
            this.Unloaded += OnUnloaded;
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Dependency property for <see cref="YAxisDbRange"/>
        /// </summary>
        public static readonly DependencyProperty YAxisDbRangeProperty =
            DependencyProperty.Register(
                nameof(YAxisDbRange),
                typeof(double),
                typeof(CompressorGatePlot),
                new FrameworkPropertyMetadata(DefaultYAxisDbRange, (obj, args) => ((CompressorGatePlot)obj).OnYAxisDbRangeChanged()));

        /// <summary>
        /// Dependency property for <see cref="GraphCalc"/>
        /// </summary>
        public static readonly DependencyProperty GraphCalcProperty =
            DependencyProperty.Register(nameof(GraphCalc), typeof(DynGraphCalc), typeof(CompressorGatePlot), new FrameworkPropertyMetadata((obj, args) => ((CompressorGatePlot)obj).OnGraphCalcChanged(args)));

        /// <summary>
        /// Dependency property for <see cref="SmallDots"/>
        /// </summary>
        public static readonly DependencyProperty SmallDotsProperty =
            DependencyProperty.Register(nameof(SmallDots), typeof(bool), typeof(CompressorGatePlot), new FrameworkPropertyMetadata(false, (obj, args) => ((CompressorGatePlot)obj).UpdateStroke()));

        #endregion

        #region Declaration

        /// <summary>
        /// Gets or sets the value for the RMS value that will be displayed on the left edge of the Y axis.
        /// </summary>
        public double YAxisDbRange
        {
            get => (double)GetValue(YAxisDbRangeProperty);
            set => SetValue(YAxisDbRangeProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="DynGraphCalc"/> that will fill the polyline point collection.
        /// </summary>
        public DynGraphCalc GraphCalc
        {
            get => (DynGraphCalc)GetValue(GraphCalcProperty);
            set => SetValue(GraphCalcProperty, value);
        }

        /// <summary>
        /// False for the default line appearance, true to make the lines small dots
        /// Typical custom meter uses default lines (<see cref="SmallDots"/> = false)
        /// Typical annotation meter uses small dots (<see cref="SmallDots"/> = true)
        /// </summary>
        public bool SmallDots
        {
            get => (bool)GetValue(SmallDotsProperty);
            set => SetValue(SmallDotsProperty, value);
        }

        #endregion

        #region Static Definition

        /// <summary>
        /// Redraws the line after the Y axis range has changed.
        /// </summary>
        private void OnYAxisDbRangeChanged()
        {
            // Only the scale changed, so the cached values are redrawn without fetching new ones.
            UpdateLine(null, EventArgs.Empty);
        }

        /// <summary>
        /// Called if the dependency property GraphCalcProperty has had its value changed
        /// </summary>
        /// <param name="args">The args for the property changed event</param>
        private void OnGraphCalcChanged(DependencyPropertyChangedEventArgs args)
        {
            // remove the event handler for last graph calc
            if (args.OldValue is DynGraphCalc oldGraphCalc)
            {
                // Without this the old graph calc would keep calling into this control after it is
                // replaced.
                oldGraphCalc.GraphChanged -= this.GraphCalc_GraphChanged;
            }

            // add the event handler for the new graph calc
            // sets the number of plot points to equal the width of the control
            var gCalc = GraphCalc;
            if (gCalc != null)
            {
                gCalc.GraphChanged += GraphCalc_GraphChanged;
                // The calc is sized to the current width before its first values are read, so the
                // fetched array matches NumPoints.
                UpdateNumPlotPoints();
            }

            // Runs even when the new value is null; RefreshPlotValues then does nothing and the
            // previous line stays drawn.
            GraphCalc_GraphChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the value for SmallDotsProperty has been changed
        /// </summary>
        private void UpdateStroke()
        {
            UpdateStrokeThickness();
            if (this.SmallDots)
            {
                // A dash and gap of one stroke width each, with the thickness fixed at 2, gives
                // dots 2 units long and 2 apart.
                this.polyline.StrokeDashArray.Add(1);
                this.polyline.StrokeDashArray.Add(1);
            }
            else
            {
                this.polyline.StrokeDashArray.Clear();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Attaches to the graph calc when the control is loaded
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var gCalc = GraphCalc;
            if (gCalc != null)
            {
                // Removing first keeps the handler from being attached twice when Loaded fires
                // again after an earlier Loaded.
                gCalc.GraphChanged -= GraphCalc_GraphChanged;
                gCalc.GraphChanged += GraphCalc_GraphChanged;
                UpdateNumPlotPoints();
            }
        }

        /// <summary>
        /// Detaches from the graph calc when the control is unloaded
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Args</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var gCalc = GraphCalc;
            if (gCalc != null)
            {
                gCalc.GraphChanged -= GraphCalc_GraphChanged;
            }
        }

        /// <summary>
        /// Calls for step length, based on one-to-one pixel correlation (display pixels to plotting points)
        /// </summary>
        private int DesiredNumPlotPoints
        {
            get
            {
                // One point per device-independent pixel, with at least 4 points; a width of 250.7
                // gives 250 points, a width of 0 gives 4.
                return (int) (this.ActualWidth < MinPlotPoints ? MinPlotPoints : this.ActualWidth);
            }
        }

        /// <summary>
        /// Called when the visibility changes. When visible, the number of points is
        /// updated and the line is redrawn.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Args</param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (this.IsVisible)
            {
                UpdateNumPlotPoints();
                UpdateLine(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the enabled state changes. Updates the fill and redraws the line.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Args</param>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            UpdateFill();
            UpdateLine(null, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the size of the control is changed
        /// </summary>
        /// <param name="sizeInfo">The info on how the size changed</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The point count follows the width so the one-point-per-pixel ratio holds after every
            // resize.
            UpdateNumPlotPoints();
        }

        /// <summary>
        /// Changes the number of step length in pixels in which the data is rendered,
        /// based on one-to-one pixel correlation
        /// </summary>
        private void UpdateNumPlotPoints()
        {
            if (GraphCalc != null)
            {
                GraphCalc.SetNumPoints(DesiredNumPlotPoints);
            }
        }

        /// <summary>
        /// Called after the graph calc has updated
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void GraphCalc_GraphChanged(object sender, EventArgs e)
        {
            RefreshPlotValues();
        }

        #endregion

        #region Coordinate evaluation

        /// <summary>
        /// Sets the properties for the Stroke Thickness
        /// </summary>
        private void UpdateStrokeThickness()
        {
            if (this.SmallDots)
            {
                // The binding is cleared before the local value is set, otherwise assigning 2
                // would replace the binding for good and later bound changes would be lost.
                BindingOperations.ClearBinding(this.polyline, StrokeThicknessProperty);
                this.polyline.StrokeThickness = 2;
            }
            else
            {
                this.polyline.SetBinding(Shape.StrokeThicknessProperty, new Binding()
                {
                    Source = this,
                    Path = new PropertyPath(StrokeThicknessProperty),
                });
            }
        }

        /// <summary>
        /// Removes the fill of the element when it is disabled.
        /// </summary>
        private void UpdateFill()
        {
            if (this.IsEnabled)
            {
                // When enabled, the fill follows Foreground, so a transparent Foreground gives a
                // plain line and any other brush fills the area under it.
                this.polyline.SetBinding(Shape.FillProperty, new Binding()
                {
                    Source = this,
                    Path = new PropertyPath(ForegroundProperty),
                });
            }
            else
            {
                BindingOperations.ClearBinding(this.polyline, Shape.FillProperty);
                // A disabled plot is never filled, whatever Foreground is.
                this.polyline.Fill = Brushes.Transparent;
            }
        }
        
        /// <summary>
        /// Fetches the plot values and re-renders the visualization
        /// </summary>
        private void RefreshPlotValues()
        {
            // only fetch values when there is a Graph Calc
            if (GraphCalc != null)
            {
                // The array is kept so that scale, size or enable changes can redraw without
                // asking the calc again.
                valuesLocal = GraphCalc.GetPlotValueArray();
                // upon getting new values need to update line immediately on the same thread, since this is used for meters,
                // not throttled at 30Hz for the timer events and input events, e.g. GraphChanged callbacks
                UpdateLine(null, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Writes the rendering visual to the Content polyline.
        /// </summary>
        /// <returns>True for success</returns>
        protected override bool DoUpdateLine()
        {
            CalculatePlotPoints();
            this.polyline.Points = this.plotPoints;

            return true;
        }
        
        /// <summary>
        /// Plots the curves based on the graph calc values
        /// </summary>
        private void CalculatePlotPoints()
        {
            // The collection is reused and cleared on every redraw; empty or missing values leave
            // an empty line.
            this.plotPoints.Clear();

            if (valuesLocal == null || valuesLocal.Length == 0)
            {
                return;
            }

            if (GraphCalc == null)
            {
                return;
            }

            // A transparent Foreground skips the seed points, so only the data line itself is
            // drawn.
            bool lineVisible = !Brushes.Transparent.Equals(this.Foreground);
            bool fillVisible = !Brushes.Transparent.Equals(this.polyline.Fill);
            if (lineVisible)
            {
                // add seed point to get the start shape: bottom left point going to the first point
                this.plotPoints.Add(new Point(-4.0, this.ActualHeight + 4.0));
                // Both seed points sit 4 units outside the left and bottom edges so the rounded
                // stroke of the closing edges falls outside the visible area.
                this.plotPoints.Add(new Point(-4.0, GetYForDb(valuesLocal[0])));
            }

            // walk the range
            int numPoints = GraphCalc.NumPoints;
            // NumPoints points span the full width edge to edge; a width of 300 with 301 points
            // gives an x step of exactly 1.
            double xStep = this.ActualWidth / (numPoints - 1);
            for (int i = 0; i < numPoints; ++i)
            {
                // This expects valuesLocal to hold at least NumPoints entries, that is, the calc
                // has produced values for the current point count.
                this.plotPoints.Add(new Point(i * xStep, GetYForDb(valuesLocal[i])));
            }

            // The closing points are added only when filling, so an unfilled line does not gain a
            // drop to the bottom edge on the right.
            if (lineVisible && fillVisible)
            {
                // add last seed point to get the closing shape: bottom right point going to last point
                this.plotPoints.Add(new Point(this.ActualWidth + 4.0, GetYForDb(valuesLocal[valuesLocal.Length - 1])));
                this.plotPoints.Add(new Point(this.ActualWidth + 4.0, this.ActualHeight + 4.0));
            }
        }

        /// <summary>
        /// Extracts specific point coordinate on the plot
        /// </summary>
        /// <param name="offset">Specific point where we want to obtain the coordinate</param>
        /// <returns>The Point value where the coordinate found</returns>
        public override Point GetPointAt(int offset)
        {
            // if there is no Graph Calc data, return the origin
            if (GraphCalc == null || valuesLocal == null)
            {
                // Returns (0,0) when there is nothing to read a value from.
                return new Point();
            }

            // Uses the same x step as CalculatePlotPoints so returned points land on the drawn
            // line.
            double xStep = this.ActualWidth / (GraphCalc.NumPoints - 1);

            if (offset < 0)
            {
                // Out-of-range offsets are clamped to the first or last point instead of throwing.
                offset = 0;
            }
            else if (offset > GraphCalc.NumPoints - 1)
            {
                offset = GraphCalc.NumPoints - 1;
            }

            return new Point(xStep * offset, GetYForDb(valuesLocal[offset]));
        }

        #endregion
        
        /// <summary>
        /// Gets the y-coordinate location on screen, for a given db value from db-range 0 to <see cref="YAxisDbRange"/>.
        /// </summary>
        /// <param name="db"> Levels based on dB from 0 down to the <see cref="YAxisDbRange"/> value.</param>
        /// <returns>The y-coordinate</returns>
        private double GetYForDb(double db)
        {
            // value is not clipped by this control, it is within parent UI normal operation to provide it fitting 0dB
            // return 0 at db = 0, and return Height at db = -YAxisDbRange
            return db * this.ActualHeight / (-1 * YAxisDbRange);
        }
    }
}
