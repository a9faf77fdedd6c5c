/*
 * Draws the background of an EQ editing surface on a Canvas. In grid mode it draws vertical lines
 * on a base-2 logarithmic frequency axis with frequency labels, an optional centre axis and a
 * mirrored gain scale. In raster mode it draws an evenly spaced linear grid with optional
 * diagonals and value labels. Every property registered with this class as owner triggers
 * InvalidateVisual, so OnRender redraws from the current values each time, using the frozen pens
 * that a GridColor change rebuilds. Frequency and raster positions are spread over the width minus
 * EQThumbSize and shifted right by half of it, and grid mode wins over raster mode when both are
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// EQThumb's root canvas, rendering grids and frequency scales.
    /// </summary>
    public class EQThumbContainer : Canvas
    {
        /// <summary>
        /// Stroke for grid, centre-axis, gain-scale and raster lines. It stays null until GridColor
        /// first changes from its default, because only the change callback assigns it.
        /// </summary>
        Pen gridPen;
        /// <summary>
        /// Full-opacity stroke, used only by the raster diagonals and centre cross.
        /// </summary>
        Pen fullOpacityPen;
        /// <summary>
        /// Built alongside the other pens from the same 0.7-opacity brush as gridPen.
        /// </summary>
        Pen dimPen;

        /// <summary>
        /// Enables manipulation events on the canvas and gives each instance its own empty
        /// GridFrequencies list.
        /// </summary>
        public EQThumbContainer ()
        {
            IsManipulationEnabled = true;
            // GridFrequenciesProperty is registered without a default, so without this call
            // GridFrequencies would be null and the foreach loops in OnRender would throw. Setting
            // it per instance also keeps instances from sharing one list.
            SetValue(GridFrequenciesProperty, new List<Frequency>());
        }

        /// <summary>
        /// The color of the EQThumb grid. This is the color of the grid's
        /// gridlines when the grid is turned on.
        /// </summary>
        public static readonly DependencyProperty GridColorProperty
            = DependencyProperty.Register(
                "GridColor",
                typeof(Brush),
                typeof(EQThumbContainer),
                new PropertyMetadata(
                    Brushes.Transparent,
                    OnGridColorPropertyChanged)
                );

        /// <summary>
        /// The minimal frequency (or the left boundary of the EQThumb
        /// domain). The default is 20Hz.
        /// </summary>
        public static readonly DependencyProperty MinFrequencyProperty
            = DependencyProperty.Register(
                "MinFrequency",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(20d)
                );

        /// <summary>
        /// The maximal frequency (or the right boundary of the EQThumb
        /// domain). The default value is 20kHz.
        /// </summary>
        public static readonly DependencyProperty MaxFrequencyProperty
            = DependencyProperty.Register(
                "MaxFrequency",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(20000d)
                );

        /// <summary>
        /// The value range of the EQThumb Y-axis (the Gain), between
        /// a central datum and its topmost gridline. The default is 20dB,
        /// allowing a -20dB/+20dB gain range.
        /// </summary>
        public static readonly DependencyProperty VerticalScaleRangeProperty
            = DependencyProperty.Register(
                "VerticalScaleRange",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(
                    20d)
                );

        /// <summary>
        /// The value range of the EQThumb, used by the raster precision
        /// display. The default is 80.
        /// </summary>
        public static readonly DependencyProperty RasterRangeProperty
            = DependencyProperty.Register(
                "RasterRange",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(
                    80d)
                );

        /// <summary>
        /// The number of vertical gridlines. The default is 10.
        /// </summary>
        public static readonly DependencyProperty VerticalGridLinesProperty
            = DependencyProperty.Register(
                "VerticalGridLines",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(10d)
                );

        /// <summary>
        /// The EQThumb attractor size (width in pixels). This ensures
        /// that gridlines will not overlap the attractors. The default
        /// value is 22 pixels.
        /// </summary>
        public static readonly DependencyProperty EQThumbSizeProperty
            = DependencyProperty.Register(
                "EQThumbSize",
                typeof(int),
                typeof(EQThumbContainer),
                new PropertyMetadata(22)
                );

        /// <summary>
        /// The list of grid frequencies.
        /// </summary>
        public static readonly DependencyProperty GridFrequenciesProperty
            = DependencyProperty.Register(
                nameof(GridFrequencies),
                typeof(List<Frequency>),
                typeof(EQThumbContainer)
                );

        /// <summary>
        /// Turns the vertical and horizontal gridlines on or off.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty
            = DependencyProperty.Register(
                nameof(ShowGrid),
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Shows or hides the horizontal gridlines. Note that the
        /// horizontal gridlines will be hidden if the grid is off.
        /// </summary>
        public static readonly DependencyProperty ShowVerticalGridProperty
            = DependencyProperty.Register(
                nameof(ShowVerticalGrid),
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Shows the precision raster. Note that raster display requires
        /// that the grid be off.
        /// </summary>
        public static readonly DependencyProperty ShowRasterProperty
            = DependencyProperty.Register(
                "ShowRaster",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Shows the central horizontal gridline (or axis). Note that
        /// central axis display requires that the grid be on.
        /// </summary>
        public static readonly DependencyProperty ShowCenterAxisProperty
            = DependencyProperty.Register(
                "ShowCenterAxis",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    true,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Shows the video-standard diagonals. Note that diagonals
        /// display requires that the grid be off.
        /// </summary>
        public static readonly DependencyProperty ShowDiagonalsProperty
            = DependencyProperty.Register(
                "ShowDiagonals",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Shows the video-standard main diagonal. Note that diagonals
        /// display requires that diagonals be off.
        /// </summary>
        public static readonly DependencyProperty ShowMainDiagonalProperty
            = DependencyProperty.Register(
                "ShowMainDiagonal",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Turns the full-size raster display on or off.
        /// </summary>
        public static readonly DependencyProperty FullSizeRasterProperty
            = DependencyProperty.Register(
                nameof(FullSizeRaster),
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Turns the frequency scale on or off.
        /// </summary>
        public static readonly DependencyProperty ShowScaleProperty
            = DependencyProperty.Register(
                "ShowScale",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// Displays the scale only on the top of the EQThumb when it
        /// is on. This has no effect if the scale is off.
        /// </summary>
        public static readonly DependencyProperty TopScaleOnlyProperty
            = DependencyProperty.Register(
                "TopScaleOnly",
                typeof(bool),
                typeof(EQThumbContainer),
                new FrameworkPropertyMetadata(
                    false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                );

        /// <summary>
        /// The font family to use for the scale.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty
            = DependencyProperty.Register(
                "FontFamily",
                typeof(FontFamily),
                typeof(EQThumbContainer),
                new PropertyMetadata(
                    new FontFamily("Arial")
                ));

        /// <summary>
        /// The font size for the scale text.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty
            = DependencyProperty.Register(
                "FontSize",
                typeof(double),
                typeof(EQThumbContainer),
                new PropertyMetadata(
                    10d)
                );


        /// <summary>
        /// Builds the three pens from the grid brush. The brush is cloned because the Opacity
        /// change must not reach the caller's brush, and brushes from Brushes are frozen and cannot
        /// be changed. gridPen and dimPen both use the 0.7-opacity copy. fullOpacityPen
        /// uses the brush as passed, at full opacity. Each pen is frozen after it is built.
        /// </summary>
        void UpdateGridPens(Brush gridColor)
        {
            Brush brush = gridColor.Clone();
            brush.Opacity = 0.7;
            this.gridPen = new Pen(brush, 1);
            this.gridPen.Freeze();

            dimPen = new Pen(brush, 1);
            dimPen.Freeze();

            fullOpacityPen
                = new Pen(gridColor, 1);
            fullOpacityPen.Freeze();
        }

        /// <summary>
        /// WPF calls this only when GridColor actually changes, so the Transparent default never
        /// reaches UpdateGridPens and the pens stay null until a different brush is assigned.
        /// </summary>
        static void OnGridColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((EQThumbContainer) source).UpdateGridPens((Brush) e.NewValue);
        }

        /// <summary>
        /// Redraws the canvas whenever one of its own display properties changes.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs the registered property-changed callbacks, including the
            // GridColor one, so the pens are rebuilt before the redraw is requested.
            base.OnPropertyChanged(e);
            // Only properties whose owner is this class qualify, which includes FontFamily and
            // FontSize because they are registered here and not inherited. Canvas and
            // FrameworkElement properties keep their own invalidation.
            if (e.Property.OwnerType == typeof(EQThumbContainer))
                InvalidateVisual();
        }

        public Brush GridColor
        {
            get { return (Brush)GetValue(GridColorProperty); }
            set { SetValue(GridColorProperty, value); }
        }

        /// <summary>
        /// Clamping happens only in this CLR setter; bindings, styles and direct SetValue calls
        /// write the property without these checks.
        /// </summary>
        public double MinFrequency
        {
            get { return (double)GetValue(MinFrequencyProperty); }
            set
            {
                // Negative values become 0, and values above MaxFrequency become one below it, so
                // with a maximum of 20000 a request of 25000 stores 19999. A value exactly equal
                // to MaxFrequency passes through unchanged.
                if (value < 0)
                    value = 0;
                else if (value > MaxFrequency)
                    value = MaxFrequency - 1;
                SetValue(MinFrequencyProperty, value);
            }
        }

        public double MaxFrequency
        {
            get { return (double)GetValue(MaxFrequencyProperty); }
            set
            {
                // Anything at or below MinFrequency becomes MinFrequency + 1, so with a minimum of
                // 20 a request of 10 stores 21. The second branch is reached only for values
                // between MinFrequency and 1, for example 0.5 with a minimum of 0, which becomes
                // 1.
                if (value <= MinFrequency)
                    value = MinFrequency + 1;
                else if (value < 1)
                    value = 1;
                SetValue(MaxFrequencyProperty, value);
            }
        }

        public double VerticalScaleRange
        {
            get { return (double)GetValue(VerticalScaleRangeProperty); }
            set { SetValue(VerticalScaleRangeProperty, value); }
        }

        public double RasterRange
        {
            get { return (double)GetValue(RasterRangeProperty); }
            set { SetValue(RasterRangeProperty, value); }
        }

        public double VerticalGridLines
        {
            get { return (double)GetValue(VerticalGridLinesProperty); }
            set { SetValue(VerticalGridLinesProperty, value); }
        }

        public int EQThumbSize
        {
            get { return (int)GetValue(EQThumbSizeProperty); }
            set { SetValue(EQThumbSizeProperty, value); }
        }

        /// <summary>
        /// Read-only wrapper; callers fill the list the constructor assigned. Adding items to it
        /// does not change the property value, so it does not reach OnPropertyChanged by itself.
        /// </summary>
        public List<Frequency> GridFrequencies
        {
            get { return (List<Frequency>)GetValue(GridFrequenciesProperty); }
        }

        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        public bool ShowVerticalGrid
        {
            get { return (bool)GetValue(ShowVerticalGridProperty); }
            set { SetValue(ShowVerticalGridProperty, value); }
        }

        public bool ShowRaster
        {
            get { return (bool)GetValue(ShowRasterProperty); }
            set { SetValue(ShowRasterProperty, value); }
        }

        public bool ShowCenterAxis
        {
            get { return (bool)GetValue(ShowCenterAxisProperty); }
            set { SetValue(ShowCenterAxisProperty, value); }
        }

        public bool ShowDiagonals
        {
            get { return (bool)GetValue(ShowDiagonalsProperty); }
            set { SetValue(ShowDiagonalsProperty, value); }
        }

        public bool ShowMainDiagonal
        {
            get { return (bool)GetValue(ShowMainDiagonalProperty); }
            set { SetValue(ShowMainDiagonalProperty, value); }
        }

        public bool FullSizeRaster
        {
            get { return (bool)GetValue(FullSizeRasterProperty); }
            set { SetValue(FullSizeRasterProperty, value); }
        }

        public bool ShowScale
        {
            get { return (bool)GetValue(ShowScaleProperty); }
            set { SetValue(ShowScaleProperty, value); }
        }

        public bool TopScaleOnly
        {
            get { return (bool)GetValue(TopScaleOnlyProperty); }
            set { SetValue(TopScaleOnlyProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Draws one of two modes. With ShowGrid on it draws the logarithmic frequency grid and,
        /// with ShowScale, the frequency labels and gain scale. Otherwise, with ShowRaster on, it
        /// draws the linear raster, diagonals and raster labels. With both off only the base Canvas
        /// rendering remains.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Width of the frequency domain in octaves. For the defaults of 20 to 20000 Hz this is
            // log2(1000), about 9.97.
            double span = Math.Log(MaxFrequency, 2) - Math.Log(MinFrequency, 2);
            // Log2 of the left boundary; each frequency's octave distance from it is scaled into
            // pixels.
            double start = Math.Log(MinFrequency, 2);
            // The integer division happens before conversion to double, so a size of 22 gives 11
            // and an odd size of 23 also gives 11.
            double thumbCenter = EQThumbSize / 2;
            // Vertical middle of the canvas, the zero line of the gain scale.
            double centerGap = ActualHeight / 2;
            // Reused for every label; each new label overwrites it.
            FormattedText text = null;
            double verticalScaleInterval;

            // Only the family's first typeface is used. When FontFamily is null, typeface stays
            // null and every label is skipped.
            Typeface typeface = (FontFamily == null)
                                    ? null
                                    : FontFamily.GetTypefaces().FirstOrDefault();

            // Half the pen thickness is added to every guideline so that a 1-pixel line is centred
            // on a device pixel rather than straddling two. It falls back to 1 while the pens are
            // null.
            double offset = (gridPen == null) ? 1 : gridPen.Thickness / 2;
            // Labels are laid out for the monitor's DPI scale.
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            if (ShowGrid)
            {
                // Guidelines at both inset edges, the centre, the top and bottom edges and each
                // drawn frequency line snap those lines to whole pixels.
                var guidelines = new GuidelineSet();
                guidelines.GuidelinesX.Add(thumbCenter + offset);
                guidelines.GuidelinesX.Add(ActualWidth - thumbCenter + offset);
                guidelines.GuidelinesY.Add(ActualHeight / 2 + offset);

                // This pass must use the same range test and mapping as the drawing pass below, or
                // the guidelines would not coincide with the lines they snap.
                foreach (var frequency in GridFrequencies)
                {
                    // Frequencies outside MinFrequency..MaxFrequency are skipped; both ends are
                    // inclusive.
                    if (!(frequency.Value >= MinFrequency && frequency.Value <= MaxFrequency))
                        continue;

                    // Maps a frequency onto a log2 axis across the width minus one thumb. With the
                    // default range, a width of 422 and a size of 22, 640 Hz is 5 octaves above 20
                    // Hz, so x = 5 × 400 / 9.97 ≈ 200.7, drawn at about 211.7 after adding
                    // thumbCenter.
                    double guideX = ((Math.Log(frequency.Value, 2) - start)
                                        * (ActualWidth - EQThumbSize))
                                    / span;
                    guidelines.GuidelinesX.Add(guideX + thumbCenter + offset);
                }
                guidelines.GuidelinesY.Add(0 + offset);
                guidelines.GuidelinesY.Add(ActualHeight + offset);
                // Every line drawn until the matching Pop is snapped to these guidelines.
                dc.PushGuidelineSet(guidelines);

                // The centre axis spans only the inset width between the two thumb-centre
                // positions.
                if (ShowCenterAxis)
                {
                    dc.DrawLine(gridPen,
                                new Point(thumbCenter, ActualHeight / 2),
                                new Point(ActualWidth - thumbCenter, ActualHeight / 2));
                }

                foreach (var frequency in GridFrequencies)
                {
                    if (!(frequency.Value >= MinFrequency && frequency.Value <= MaxFrequency))
                        continue;

                    double x = ((Math.Log(frequency.Value, 2) - start)
                                    * (ActualWidth - EQThumbSize))
                                / span;
                    dc.DrawLine(gridPen,
                                new Point(x + thumbCenter, 0),
                                new Point(x + thumbCenter, ActualHeight));
                    // Labels need both the scale switch and a typeface.
                    if (ShowScale && typeface != null)
                    {
                        // Values under 1000 print as plain numbers, so 500 shows as 500.
                        if (frequency.Value < 1000)
                        {
                            text = new FormattedText(frequency.Value.ToString(),
                                                     System.Globalization.CultureInfo.InvariantCulture,
                                                     FlowDirection.LeftToRight,
                                                     typeface,
                                                     FontSize,
                                                     Brushes.White,
                                                     pixelsPerDip);
                        }
                        else
                        {
                            // Divides by 1000 and rounds to a whole number followed by a literal
                            // k, so 2200 shows as 2k and 16000 as 16k.
                            text = new FormattedText((frequency.Value / 1000).ToString("0k"),
                                                     System.Globalization.CultureInfo.InvariantCulture,
                                                     FlowDirection.LeftToRight,
                                                     typeface,
                                                     FontSize,
                                                     Brushes.White,
                                                     pixelsPerDip);
                        }
                        // Right alignment makes the draw point the label's right edge, so each
                        // label ends 4 pixels left of its line.
                        text.TextAlignment = TextAlignment.Right;
                        // Top label; with the default size of 22 its top sits at y = 1.
                        dc.DrawText(text, new Point(x + thumbCenter - 4, thumbCenter - 10));
                        // A second copy goes at the bottom, its top at ActualHeight minus
                        // thumbCenter, unless only the top scale is wanted.
                        if (!TopScaleOnly)
                            dc.DrawText(text, new Point(x + thumbCenter - 4, ActualHeight - thumbCenter));
                    }
                }
                // Ends guideline snapping; the gain-scale lines drawn below fall outside the
                // guideline set.
                dc.Pop();

                // A positive range is required: with zero the interval below would be zero and the
                // loop would never advance.
                if (ShowScale && VerticalScaleRange > 0)
                {
                    // Pixels per unit of gain, found by splitting the height minus thumbCenter
                    // across the span from -range to +range. A height of 411, thumbCenter of 11
                    // and range of 20 give 400 / 40 = 10 pixels per dB.
                    double stepGap = (ActualHeight - thumbCenter) / (VerticalScaleRange * 2);
                    // Ranges of 100 or more move the labels further in, from 11 to 19.25 with the
                    // default size.
                    double offsetX = (VerticalScaleRange >= 100) ? thumbCenter * 1.75 : thumbCenter;
                    // Step between labelled values; the defaults of 20 / 10 give 2, so labels read
                    // 2, 4, … 20 on each side of the centre.
                    verticalScaleInterval = VerticalScaleRange / VerticalGridLines;
                    if (typeface != null)
                    {
                        // Each step produces four labels, mirrored above and below the centre and
                        // placed at the left and right edges.
                        for (double scaleUnit = verticalScaleInterval;
                                scaleUnit <= VerticalScaleRange;
                                scaleUnit += verticalScaleInterval)
                        {
                            text = new FormattedText(scaleUnit.ToString(),
                                                    System.Globalization.CultureInfo.InvariantCulture,
                                                    FlowDirection.LeftToRight,
                                                    typeface,
                                                    FontSize,
                                                    Brushes.White,
                                                    pixelsPerDip);
                            text.TextAlignment = TextAlignment.Right;
                            // Lines need ShowVerticalGrid as well as ShowScale. The topmost value,
                            // 20 with the defaults, gets labels but no line.
                            if (ShowVerticalGrid && scaleUnit <= VerticalScaleRange - verticalScaleInterval)
                            {
                                // Shifted by half the text height so the line runs through the
                                // vertical middle of the label above the centre; the next line
                                // does the same for the mirrored label below.
                                dc.DrawLine(gridPen,
                                            new Point(offsetX, centerGap - scaleUnit * stepGap + text.Height / 2),
                                            new Point(ActualWidth - thumbCenter,
                                                      centerGap - scaleUnit * stepGap + text.Height / 2));
                                dc.DrawLine(gridPen,
                                            new Point(offsetX, centerGap + scaleUnit * stepGap - text.Height / 2),
                                            new Point(ActualWidth - thumbCenter,
                                                      centerGap + scaleUnit * stepGap - text.Height / 2));
                            }
                            // Left labels, right-aligned so they end at offsetX. The upper label's
                            // top sits at the scale position and the lower label's bottom at its
                            // mirrored position.
                            dc.DrawText(text, new Point(offsetX, centerGap - scaleUnit * stepGap));
                            dc.DrawText(text, new Point(offsetX, centerGap + scaleUnit * stepGap - text.Height));

                            // Alignment switches only after both left labels are drawn, because
                            // the same FormattedText is reused for the right side.
                            text.TextAlignment = TextAlignment.Left;
                            // Right labels start offsetX in from the right edge and extend
                            // rightward.
                            dc.DrawText(text, new Point(ActualWidth - offsetX, centerGap - scaleUnit * stepGap));
                            dc.DrawText(text, new Point(ActualWidth - offsetX, centerGap + scaleUnit * stepGap - text.Height));
                        }
                    }
                }
            }
            else if (ShowRaster)
            {
                // Reached only when ShowGrid is off. Value per raster cell; the defaults of 80 /
                // 10 give 8.
                verticalScaleInterval = RasterRange / VerticalGridLines;
                // Cell size in each direction over the size minus one full thumb. A height of 422
                // and a size of 22 give stepGapY = 400 / 10 = 40.
                double stepGapY = (ActualHeight - EQThumbSize) / VerticalGridLines;
                double stepGapX = (ActualWidth - EQThumbSize) / VerticalGridLines;
                double startX;

                // startX is the inset used for both axes. A value of 0 lets interior lines run to
                // the canvas edges, while thumbCenter stops them half a thumb short.
                if (FullSizeRaster)
                    startX = 0;
                else
                    startX = thumbCenter;

                // Guidelines for the edges and each interior line, offset by half the pen width as
                // in grid mode.
                var guidelines = new GuidelineSet();
                guidelines.GuidelinesX.Add(startX + offset);
                guidelines.GuidelinesX.Add(ActualWidth - startX + offset);
                guidelines.GuidelinesY.Add(startX + offset);
                guidelines.GuidelinesY.Add(ActualHeight - startX + offset);
                // Uses the same positions as the drawing loop below.
                for (double i = 1; i < VerticalGridLines; i++)
                {
                    guidelines.GuidelinesY.Add(thumbCenter + i * stepGapY + offset);
                    guidelines.GuidelinesX.Add(thumbCenter + i * stepGapX + offset);
                }
                dc.PushGuidelineSet(guidelines);

                // Only the VerticalGridLines - 1 interior lines in each direction are drawn, with
                // no border lines. With the example numbers, horizontal lines fall at y = 51, 91,
                // … 371.
                for (double i = 1; i < VerticalGridLines; i++)
                {
                    dc.DrawLine(gridPen,
                                new Point(startX, thumbCenter + i * stepGapY),
                                new Point(ActualWidth - startX, thumbCenter + i * stepGapY));
                    dc.DrawLine(gridPen,
                                new Point(thumbCenter + i * stepGapX, startX),
                                new Point(thumbCenter + i * stepGapX, ActualHeight - startX));
                }
                dc.Pop();

                // Full diagonals take priority over the main diagonal. They draw the centre cross
                // plus both diagonals with fullOpacityPen, which is the full-opacity pen.
                if (ShowDiagonals)
                {
                    // The centre cross spans from startX to the far edge minus startX.
                    dc.DrawLine(fullOpacityPen,
                                new Point(startX, ActualHeight / 2),
                                new Point(ActualWidth - startX, ActualHeight / 2));
                    dc.DrawLine(fullOpacityPen,
                                new Point(ActualWidth / 2, startX),
                                new Point(ActualWidth / 2, ActualHeight - startX));

                    // The diagonals always use thumbCenter as inset, even when FullSizeRaster sets
                    // startX to 0.
                    dc.DrawLine(fullOpacityPen,
                                new Point(thumbCenter, thumbCenter),
                                new Point(ActualWidth - thumbCenter, ActualHeight - thumbCenter));
                    dc.DrawLine(fullOpacityPen,
                                new Point(ActualWidth - thumbCenter, thumbCenter),
                                new Point(thumbCenter, ActualHeight - thumbCenter));
                }
                else if (ShowMainDiagonal)
                {
                    // Only the diagonal from top right to bottom left.
                    dc.DrawLine(fullOpacityPen,
                                new Point(ActualWidth - thumbCenter, thumbCenter),
                                new Point(thumbCenter, ActualHeight - thumbCenter));
                }

                // Runs VerticalGridLines + 1 times so both ends of the range are labelled: 0, 8, …
                // 80 with the defaults.
                for (double i = 0; i <= VerticalGridLines; i++)
                {
                    if (ShowScale && typeface != null)
                    {
                        text = new FormattedText((i * verticalScaleInterval).ToString(),
                                                 System.Globalization.CultureInfo.InvariantCulture,
                                                 FlowDirection.LeftToRight,
                                                 typeface,
                                                 FontSize,
                                                 Brushes.White,
                                                 pixelsPerDip);
                        text.TextAlignment = TextAlignment.Right;
                        // Left labels are right-aligned at x = thumbCenter and move down one cell
                        // per step, so 0 is at the top and the full range at the bottom.
                        dc.DrawText(text, new Point(thumbCenter, i * stepGapY + text.Height / 2));

                        // The last value is left off the bottom row.
                        if (i < VerticalGridLines)
                        {
                            text.TextAlignment = TextAlignment.Center;
                            // Bottom labels are centred and placed from the right edge leftward,
                            // so 0 sits at ActualWidth - thumbCenter and values rise toward the
                            // left.
                            dc.DrawText(text, new Point(ActualWidth - (thumbCenter + i * stepGapX), ActualHeight - thumbCenter));
                        }
                    }
                }
            }
        }
    }
}
