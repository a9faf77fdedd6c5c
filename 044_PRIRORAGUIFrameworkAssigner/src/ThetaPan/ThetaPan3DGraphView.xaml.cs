/*
 * Draws an oblique 3D sketch of the pan volume on canvas1: a frame, a filled source arc on the
 * upper face, a side band, a direction arrow with its shadow, and a vertical pan line. Values
 * arrive through dependency properties that SetBindings binds to a ThetaPan3DGraphViewModel. Each
 * property's change callback runs a targeted Update method, which redraws only the affected
 * figures, and only once the value has moved by more than PanAngleDegsThresh. Every 3D point
 * passes through GetCirclePoint and ToSphere2DCoords, which flatten a circle in the X-Z plane into
 * an ellipse. The Drawing State fields cache the canvas size and the last-drawn values; Redraw
 * refreshes all of them and rebuilds every figure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using PRIRORA.GUIUtils;
using PRIRORA.UIFramework.Assigner.ThetaPan;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    /// <summary>
    /// Interaction logic for ThetaPan3DGraphView.xaml
    /// </summary>
    public partial class ThetaPan3DGraphView
    {
        #region Constants

        private const double DegToRad = Math.PI / 180;

        /// <summary>
        /// The pan angle resolution, in degrees
        /// </summary>
        private const double PanAngleDegsThresh = 1;

        /// <summary>
        /// Divisor applied to PanBottomTop in SetParameters; at 1 the value passes through
        /// unchanged.
        /// </summary>
        private const double PanBottomTopYThresh = 1;

        /// <summary>
        /// Angle between each arrowhead barb and the arrow shaft, 25 degrees in radians;
        /// DrawPanArrow places one barb on each side.
        /// </summary>
        private const double ArrowPointAngleRads = 25.0 / 180.0 * Math.PI;

        #endregion


        #region Dependency Properties


        #region PanHeightPercent

        /// <summary>
        /// A change to any of the four height-related properties runs UpdatePanHeight, which
        /// redraws only when SetParameters reports that a face moved by more than
        /// PanAngleDegsThresh pixels.
        /// </summary>
        public static readonly DependencyProperty PanHeightPercentProperty =
            DependencyProperty.Register(nameof(PanHeightPercent), typeof(double), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(0.0, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanHeight()));

        /// <summary>
        /// The pan height, as a percentage of the view height
        /// </summary>
        public double PanHeightPercent
        {
            get => (double)GetValue(PanHeightPercentProperty);
            set => SetValue(PanHeightPercentProperty, value);
        }

        #endregion


        #region PanHeightIsValid

        public static readonly DependencyProperty PanHeightIsValidProperty =
            DependencyProperty.Register(nameof(PanHeightIsValid), typeof(bool), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(false, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanHeight()));

        /// <summary>
        /// The validity of the pan height
        /// </summary>
        public bool PanHeightIsValid
        {
            get => (bool)GetValue(PanHeightIsValidProperty);
            set => SetValue(PanHeightIsValidProperty, value);
        }

        #endregion


        #region PanBottomTop

        public static readonly DependencyProperty PanBottomTopProperty =
            DependencyProperty.Register(nameof(PanBottomTop), typeof(double), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(0.0, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanHeight()));

        /// <summary>
        /// The position of the top of the pan, as a fraction of the view height
        /// </summary>
        public double PanBottomTop
        {
            get => (double)GetValue(PanBottomTopProperty);
            set => SetValue(PanBottomTopProperty, value);
        }

        #endregion


        #region PanBottomTopIsValid

        public static readonly DependencyProperty PanBottomTopIsValidProperty =
            DependencyProperty.Register(nameof(PanBottomTopIsValid), typeof(bool), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(false, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanHeight()));

        /// <summary>
        /// Whether the pan bottom-to-top value is valid
        /// </summary>
        public bool PanBottomTopIsValid
        {
            get => (bool)GetValue(PanBottomTopIsValidProperty);
            set => SetValue(PanBottomTopIsValidProperty, value);
        }

        #endregion


        #region PanAngle

        /// <summary>
        /// The value is in degrees: DrawPanArrow multiplies it by DegToRad, and GetCirclePoint
        /// converts it again itself.
        /// </summary>
        public static readonly DependencyProperty PanAngleProperty =
            DependencyProperty.Register(nameof(PanAngle), typeof(double), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(0.0, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanAngle()));

        /// <summary>
        /// The pan angle
        /// </summary>
        public double PanAngle
        {
            get => (double)GetValue(PanAngleProperty);
            set => SetValue(PanAngleProperty, value);
        }

        #endregion


        #region PanStartAngle

        /// <summary>
        /// Registered as double? with a boxed 0.0 default; UpdateStartAngle and Redraw treat null
        /// as 0.
        /// </summary>
        public static readonly DependencyProperty PanStartAngleProperty =
            DependencyProperty.Register(nameof(PanStartAngle), typeof(double?), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(0.0, (d, e) => ((ThetaPan3DGraphView)d).UpdateStartAngle()));

        /// <summary>
        /// The start angle of the pan volume
        /// </summary>
        public double? PanStartAngle
        {
            get => (double?)GetValue(PanStartAngleProperty);
            set => SetValue(PanStartAngleProperty, value);
        }

        #endregion


        #region PanEndAngle

        public static readonly DependencyProperty PanEndAngleProperty =
            DependencyProperty.Register(nameof(PanEndAngle), typeof(double?), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(0.0, (d, e) => ((ThetaPan3DGraphView)d).UpdateEndAngle()));

        /// <summary>
        /// The end angle of the pan volume
        /// </summary>
        public double? PanEndAngle
        {
            get => (double?)GetValue(PanEndAngleProperty);
            set => SetValue(PanEndAngleProperty, value);
        }

        #endregion


        #region PanBrush

        /// <summary>
        /// PropertyChangedCallback does not fire for the default value, so the pan fills keep
        /// whatever the XAML sets until PanBrush actually changes.
        /// </summary>
        public static readonly DependencyProperty PanBrushProperty =
            DependencyProperty.Register(nameof(PanBrush), typeof(SolidColorBrush), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(Brushes.White, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanBrushes()));

        /// <summary>
        /// The main pan view colour
        /// </summary>
        public SolidColorBrush PanBrush
        {
            get => (SolidColorBrush)GetValue(PanBrushProperty);
            set => SetValue(PanBrushProperty, value);
        }

        #endregion


        #region PanSegmentBrush

        /// <summary>
        /// PanSegmentBrush, InvertedPanSegmentBrush and SoundfieldIsInverted all run
        /// UpdatePanSegmentBrush, so a change to any of them re-picks the segment fill.
        /// </summary>
        public static readonly DependencyProperty PanSegmentBrushProperty =
            DependencyProperty.Register(nameof(PanSegmentBrush), typeof(SolidColorBrush), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(Brushes.Green, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanSegmentBrush()));

        /// <summary>
        /// The colour for the segment depicted in the arc
        /// </summary>
        public SolidColorBrush PanSegmentBrush
        {
            get => (SolidColorBrush)GetValue(PanSegmentBrushProperty);
            set => SetValue(PanSegmentBrushProperty, value);
        }

        #endregion


        #region InvertedPanSegmentBrush

        public static readonly DependencyProperty InvertedPanSegmentBrushProperty =
            DependencyProperty.Register(nameof(InvertedPanSegmentBrush), typeof(SolidColorBrush), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(Brushes.Red, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanSegmentBrush()));

        /// <summary>
        /// The colour for the segment depicted in the arc when the soundfield is inverted
        /// </summary>
        public SolidColorBrush InvertedPanSegmentBrush
        {
            get => (SolidColorBrush)GetValue(InvertedPanSegmentBrushProperty);
            set => SetValue(InvertedPanSegmentBrushProperty, value);
        }

        #endregion


        #region SoundfieldIsInverted

        public static readonly DependencyProperty SoundfieldIsInvertedProperty =
            DependencyProperty.Register(nameof(SoundfieldIsInverted), typeof(bool), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(false, (d, e) => ((ThetaPan3DGraphView)d).UpdatePanSegmentBrush()));

        /// <summary>
        /// When true, UpdatePanSegmentBrush fills the arc segment from InvertedPanSegmentBrush
        /// instead of PanSegmentBrush.
        /// </summary>
        public bool SoundfieldIsInverted
        {
            get => (bool)GetValue(SoundfieldIsInvertedProperty);
            set => SetValue(SoundfieldIsInvertedProperty, value);
        }

        #endregion


        #region CircleResolutionDeg

        /// <summary>
        /// Every circle, arc and side band steps by this many degrees, so a change rebuilds
        /// everything through Redraw. With the default of 4, a full circle has 91 points.
        /// </summary>
        public static readonly DependencyProperty CircleResolutionDegProperty =
            DependencyProperty.Register(nameof(CircleResolutionDeg), typeof(double), typeof(ThetaPan3DGraphView),
                                        new PropertyMetadata(4.0, (d, e) => ((ThetaPan3DGraphView)d).Redraw()));

        /// <summary>
        /// The resolution to use when procedurally generating the desired circle polygons, in degrees
        /// </summary>
        public double CircleResolutionDeg
        {
            get => (double)GetValue(CircleResolutionDegProperty);
            set => SetValue(CircleResolutionDegProperty, value);
        }

        #endregion


        #endregion


        #region Data Context

        /// <summary>
        /// The theta pan graph view model
        /// </summary>
        private ThetaPan3DGraphViewModel GraphVm => DataContext as ThetaPan3DGraphViewModel;

        #endregion


        public ThetaPan3DGraphView()
        {
            InitializeComponent();

            // Does nothing until DataContext is a ThetaPan3DGraphViewModel; OnDataContextChanged
            // repeats the call when the context arrives or changes.
            SetBindings();
        }


        #region Event Handlers

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // SetBinding replaces any earlier binding on the same property, so calling it again
            // switches every bound property to the new view model.
            SetBindings();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Canvas size sets height and zeroPsi, which every figure depends on, so all figures
            // are rebuilt.
            Redraw();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The Update methods skip work and do not store values while hidden, so a full Redraw
            // catches up when the view becomes visible.
            Redraw();
        }

        #endregion


        private void SetBindings()
        {
            // This is null when DataContext is absent or of another type; then nothing is bound or
            // redrawn.
            var vm = GraphVm;

            if (vm is not null)
            {
                // The paths are strings to nested members; each value arriving through a binding
                // fires that property's change callback.
                SetBinding(PanHeightPercentProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.PanHeight) + ".Value.InputValue")
                });

                // The converted OutputValid decides whether SetParameters uses PanHeightPercent or
                // treats the height as zero.
                SetBinding(PanHeightIsValidProperty, new Binding
                {
                    Source    = vm,
                    Path      = new PropertyPath(nameof(vm.PanHeight) + "." + nameof(vm.PanHeight.OutputValid)),
                    Converter = BoolValidityConverter.Instance
                });

                SetBinding(PanBottomTopProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.PanBottomTop) + ".Value.InputValue")
                });

                // When this is false, SetParameters ignores PanBottomTop and places the lower face
                // at half the canvas height.
                SetBinding(PanBottomTopIsValidProperty, new Binding
                {
                    Source    = vm,
                    Path      = new PropertyPath(nameof(vm.PanBottomTop) + "." + nameof(vm.PanBottomTop.OutputValid)),
                    Converter = BoolValidityConverter.Instance
                });

                SetBinding(PanAngleProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.PanAngle) + ".Value.InputValue")
                });

                SetBinding(PanStartAngleProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.SourceArc) + "." + nameof(vm.SourceArc.StartAngle))
                });

                SetBinding(PanEndAngleProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.SourceArc) + "." + nameof(vm.SourceArc.EndAngle))
                });

                // The converted MainColour becomes PanBrush, from which UpdatePanBrushes derives
                // the three face shades.
                SetBinding(PanBrushProperty, new Binding
                {
                    Source    = vm,
                    Path      = new PropertyPath(nameof(vm.PanHeight) + ".MainColour"),
                    Converter = LedColourToFillBrushConverter.Instance,
                    ConverterParameter = "Solid"
                });

                SetBinding(SoundfieldIsInvertedProperty, new Binding
                {
                    Source = vm,
                    Path   = new PropertyPath(nameof(vm.SourceArc) + "." + nameof(vm.SourceArc.SoundfieldIsInverted))
                });

                // The callbacks fired above are gated by visibility and thresholds, so a full
                // Redraw makes sure the new view model's state is drawn at once. PanSegmentBrush,
                // InvertedPanSegmentBrush and CircleResolutionDeg are not bound here.
                Redraw();
            }
        }

        private void UpdatePanBrushes()
        {
            // Clone gives an unfrozen copy, because stock brushes such as Brushes.White are frozen
            // and their Color cannot be set.
            var top   = PanBrush.Clone();
            // Alpha is forced to 255, so the only transparency comes from the 0.8 Opacity.
            top.Color = new Color {A = (byte)255, R = top.Color.R, G = top.Color.G, B = top.Color.B};
            top.Opacity = 0.8;
            top.Freeze();

            var mid = PanBrush.Clone();
            // Side shade: each channel is scaled by 0.8 and truncated to a byte, so R 200 becomes
            // 160.
            mid.Color = new Color
            {
                A = (byte) 255,
                R = (byte) (mid.Color.R * 0.8),
                G = (byte) (mid.Color.G * 0.8),
                B = (byte) (mid.Color.B * 0.8)
            };
            mid.Freeze();

            var bot = PanBrush.Clone();
            // Scales the side shade, not PanBrush, by a further 0.75: R 200 becomes 160 and then
            // 120, which is 60 percent of the original.
            bot.Color = new Color
            {
                A = (byte) 255,
                R = (byte) (mid.Color.R * 0.75),
                G = (byte) (mid.Color.G * 0.75),
                B = (byte) (mid.Color.B * 0.75)
            };
            bot.Freeze();

            // panTop is the arc complement on the upper face, panSide the band between the faces,
            // and panBase the full circle on the lower face.
            panTop.Fill  = top;
            panSide.Fill = mid;
            panBase.Fill = bot;
        }

        private void UpdatePanSegmentBrush()
        {
            // A cloned brush is needed because the chosen one may be frozen; like the top shade,
            // it gets full alpha and 0.8 Opacity.
            var colour = (SoundfieldIsInverted ? InvertedPanSegmentBrush : PanSegmentBrush).Clone();
            colour.Color = new Color {A = (byte)255, R = colour.Color.R, G = colour.Color.G, B = colour.Color.B};
            colour.Opacity = 0.8;
            colour.Freeze();

            panSegment.Fill = colour;
        }

        /// <summary>
        /// Oblique projection: X is kept, and depth Z lifts the point on screen by a quarter of its
        /// value. A circle of radius 100 in the X-Z plane therefore becomes an ellipse 200 wide and
        /// 50 tall.
        /// </summary>
        private Point ToSphere2DCoords(Point3D point)
        {
            return new Point(point.X, point.Y - .25 * point.Z);
        }
        
        /// <summary>
        /// The angle is in degrees, and thetaOffset becomes the screen Y before projection.
        /// </summary>
        private Point3D GetCirclePoint(double angle, double thetaOffset, double? psiOffset = null)
        {
            // The parameter psiOffset shadows the field of the same name: null means radius
            // zeroPsi, the rim, while DrawPanArrow passes the field explicitly.
            psiOffset ??= zeroPsi;
            var angleCorrection = angle * DegToRad;
            // Angle 0 gives Z = +r, which projects above the centre; 90 gives the right edge. With
            // zeroPsi 100 and angle 90, the point is (200, theta, 0).
            return new Point3D(zeroPsi + psiOffset.Value * Math.Sin(angleCorrection),
                                         thetaOffset, psiOffset.Value * Math.Cos(angleCorrection));
        }

        private Point CirclePoint(double angle, double thetaOffset, double? psiOffset = null)
        {
            return ToSphere2DCoords(GetCirclePoint(angle, thetaOffset, psiOffset));
        }

        private void DrawCircle(PathFigure contour, double thetaOffset, double? psiOffset = null)
        {
            contour.Segments.Clear();
            var refAngle = 0.0;
            contour.StartPoint = CirclePoint(refAngle, thetaOffset, psiOffset);
            // The loop runs up to and including 360. At a resolution of 4 it adds 91 segments, and
            // the last one lands back on the start point.
            for (; refAngle <= 360.0; refAngle += CircleResolutionDeg)
            {
                contour.Segments.Add(new LineSegment(CirclePoint(refAngle, thetaOffset, psiOffset), true));
            }
        }

        private void DrawCircleArc(PathFigure contour, double fromAngle, double toAngle, double thetaOffset, bool closeArc = true, double? psiOffset = null)
        {
            contour.Segments.Clear();

            // Wraps so the arc always sweeps forward through 0: from 300 to 30 becomes 300 to 390,
            // a 90-degree sweep.
            if (toAngle < fromAngle)
            {
                toAngle += 360;
            }

            // The beginning corner
            var angle = fromAngle;
            contour.StartPoint = CirclePoint(angle, thetaOffset, psiOffset);
            // Steps stop short of toAngle; the exact end point is then added, so the arc ends
            // precisely even when the sweep is not a multiple of the resolution.
            for (; angle < toAngle; angle += CircleResolutionDeg)
            {
                contour.Segments.Add(new LineSegment(CirclePoint(angle, thetaOffset, psiOffset), true));
            }
            // The ending corner
            contour.Segments.Add(new LineSegment(CirclePoint(toAngle, thetaOffset, psiOffset), true));

            // The connecting arcs
            AddLineToSplinePoints(contour.Segments, ToSphere2DCoords(new Point3D(zeroPsi, thetaOffset, 0)), closeArc);
            // These two radial edges, to the centre and back to the start, make the arc a pie
            // slice. closeArc decides only whether they are stroked, not whether they bound the
            // fill.
            AddLineToSplinePoints(contour.Segments, contour.StartPoint, closeArc);
        }

        private void DrawLine(PathFigure polygon, Point3D point1, Point3D point2)
        {
            // Replaces whatever the figure held with a single stroked segment between the two
            // projected points.
            polygon.Segments.Clear();
            polygon.StartPoint = ToSphere2DCoords(point1);
            AddLineToSplinePoints(polygon.Segments, point2);
        }

        /// <summary>
        /// closeArc is LineSegment's isStroked flag: false keeps the edge in the fill but does not
        /// draw it.
        /// </summary>
        private void AddLineToSplinePoints(PathSegmentCollection segments, Point point, bool closeArc = true)
        {
            segments.Add(new LineSegment(point, closeArc));
        }

        /// <summary>
        /// Same as the Point overload, but projects the 3D point first.
        /// </summary>
        private void AddLineToSplinePoints(PathSegmentCollection segments, Point3D point, bool closeArc = true)
        {
            segments.Add(new LineSegment(ToSphere2DCoords(point), closeArc));
        }

        private void Redraw()
        {
            height     = canvas1.ActualHeight;
            // Half the width serves both as the centre X and as the default circle radius.
            zeroPsi    = canvas1.ActualWidth * 0.5;
            panAngleRads = PanAngle;
            startAngle = PanStartAngle ?? 0.0;
            endAngle   = PanEndAngle ?? 0.0;
            // The arrow tip sits two pixels inside the rim; with width 200, psiOffset is 98 and
            // arrowLength is 15.
            psiOffset  = zeroPsi - 2.0;
            arrowLength      = 0.15 * zeroPsi;

            // This must run before the draws, because DrawSourceArc, DrawPanSide, the margins and
            // DrawPanLine read thetaMid and thetaBot. Its result is ignored here since everything
            // is drawn anyway.
            SetParameters();

            // State fields are refreshed even while hidden; only the figure rebuilds are skipped.
            if (IsVisible)
            {
                DrawFrame();
                DrawSourceArc();
                DrawPanSide();
                DrawPanArrow();
                DrawPanLine();
            }
        }

        /// <summary>
        /// Arcs and arrow are built at Y 0 and moved by their Margin, so a height change only
        /// resets margins. The side band and pan line embed the Y values and are rebuilt. Because
        /// of the short-circuit, SetParameters does not run while hidden.
        /// </summary>
        private void UpdatePanHeight()
        {
            if (IsVisible && SetParameters())
            {
                UpdateSourceArcMargins();
                DrawPanSide();
                UpdatePanArrowMargins();
                DrawPanLine();
            }
        }

        private void UpdatePanAngle()
        {
            // The stored value changes only when a redraw happens, so several small steps add up
            // until their total exceeds 1 degree from the last drawn angle.
            if (IsVisible && Math.Abs(PanAngle - panAngleRads) > PanAngleDegsThresh)
            {
                panAngleRads = PanAngle;
                DrawPanArrow();
                DrawPanLine();
            }
        }

        private void UpdateStartAngle()
        {
            // A null angle counts as 0; the same threshold logic as UpdatePanAngle applies.
            var thisStartAngle = PanStartAngle ?? 0.0;
            if (IsVisible && Math.Abs(thisStartAngle - startAngle) > PanAngleDegsThresh)
            {
                startAngle = thisStartAngle;
                DrawSourceArc();
            }
        }
        
        private void UpdateEndAngle()
        {
            // A null angle counts as 0; only a move of more than 1 degree redraws the arc.
            var thisEndAngle = PanEndAngle ?? 0.0;
            if (IsVisible && Math.Abs(thisEndAngle - endAngle) > PanAngleDegsThresh)
            {
                endAngle = thisEndAngle;
                DrawSourceArc();
            }
        }

        private bool SetParameters()
        {
            // PanBottomTop is a fraction of the height measured from the bottom; an invalid value
            // falls back to 0.5, the middle.
            var hasTop    = PanBottomTopIsValid ? (PanBottomTop - 0.0) / PanBottomTopYThresh : 0.5;
            var panHeight = PanHeightIsValid ? PanHeightPercent * 0.01 : 0.0;

            // Converts to a canvas Y measured from the top: with height 200 and PanBottomTop 0.25,
            // the lower face is at 150.
            var midCircleTheta = (1.0 - hasTop) * height;
            // The upper face sits panHeight times height above it: at 40 percent, 150 - 80 = 70.
            var botCircleTheta = midCircleTheta - panHeight * height;

            // This keeps the upper face from going above the canvas top when the height exceeds
            // the space available.
            if (botCircleTheta < 0.0)
            {
                botCircleTheta = 0.0;
            }

            // The threshold is used here as pixels. New values are stored only when either face
            // moves by more than 1, and the true result triggers the redraw in UpdatePanHeight.
            if (Math.Abs(midCircleTheta - thetaMid) > PanAngleDegsThresh
                || Math.Abs(botCircleTheta - thetaBot) > PanAngleDegsThresh)
            {
                thetaMid = midCircleTheta;
                thetaBot = botCircleTheta;

                return true;
            }

            return false;
        }

        private void DrawFrame()
        {
            // With psi 0, the frame's side lines fall on the canvas edges, x 0 and x = width.
            var psi        = 0.0;
            var psiOffset0 = zeroPsi + psi;

            // Two full-width ellipses, at the bottom and top of the canvas, joined by vertical
            // lines outline the cylinder.
            DrawCircle(frameBottomFigure, height, psiOffset0);
            DrawCircle(frameTopFigure,    0.0,    psiOffset0);
            DrawLine(frameLeftFigure,  new Point3D(-psi, 0, 0),              new Point3D(-psi, height, 0));
            DrawLine(frameRightFigure, new Point3D(2.0 * zeroPsi + psi, 0, 0), new Point3D(2.0 * zeroPsi + psi, height, 0));
        }

        private void DrawSourceArc()
        {
            // The base disc is always a full rim circle, positioned at thetaMid by
            // UpdateSourceArcMargins.
            DrawCircle(panBaseFigure, 0.0);

            var useLeftLine  = true;
            var useRightLine = true;
            var useInnerLine = true;
            var sweepDeg = endAngle - startAngle;
            var endPsi   = endAngle;
            var startPsi = startAngle;

            // An empty sweep draws no segment, and shifting startPsi by 360 turns the complement
            // into a full circle: start = end = 30 gives an arc from 30 to 390.
            if (sweepDeg.Equals(0.0))
            {
                useLeftLine = false;
                panSegmentFigure.Segments.Clear();
                startPsi += 360.0;
            }
            else if (Math.Abs(sweepDeg - 360.0) < PanAngleDegsThresh)
            {
                // A sweep within 1 degree of 360 drops the complement, and the segment is drawn
                // without stroked radial edges.
                useInnerLine = false;
                panTopFigure.Segments.Clear();
                useRightLine = false;
            }

            if (useLeftLine)
            {
                // useRightLine becomes closeArc, so the radial edges are stroked only for a
                // partial segment. A negative sweep wraps: start 300 and end 60 give a segment
                // from 300 to 420.
                DrawCircleArc(panSegmentFigure, startAngle, endAngle, 0.0, useRightLine);
            }
            if (useInnerLine)
            {
                // The complement runs from end back to start, so together with the segment it
                // covers the circle; its radial edges are never stroked.
                DrawCircleArc(panTopFigure, endPsi, startPsi, 0.0, false);
            }

            UpdateSourceArcMargins();
        }

        private void UpdateSourceArcMargins()
        {
            // The upper face shapes panSegment and panTop share thetaBot, while the base shape
            // sits on the lower face at thetaMid.
            panBase.Margin = new Thickness(0.0, thetaMid, 0.0, 0.0);
            panSegment.Margin = panTop.Margin = new Thickness(0.0, thetaBot, 0.0, 0.0);
        }

        private void DrawPanSide()
        {
            panSideFigure.Segments.Clear();
            // The outline goes up the left edge, along the half of the upper ellipse with Z of 0
            // or more, down the right edge, and back along the same half of the lower ellipse.
            panSideFigure.StartPoint = ToSphere2DCoords(new Point3D(0.0, thetaMid, 0.0));
            AddLineToSplinePoints(panSideFigure.Segments, new Point3D(0.0, thetaBot, 0.0));

            // From -90 to 90 spans the left rim to the right rim through angle 0, the half
            // projected above the centre line; these points are unstroked, so only the vertical
            // edges are drawn.
            for (var angle = -90.0; angle <= 90.0; angle += CircleResolutionDeg)
            {
                AddLineToSplinePoints(panSideFigure.Segments, CirclePoint(angle, thetaBot), false);
            }

            AddLineToSplinePoints(panSideFigure.Segments, new Point3D(2.0 * zeroPsi, thetaMid, 0.0));

            // Retraces the same half in reverse at thetaMid, which closes the band back at the
            // left edge.
            for (var angle = 90.0; angle >= -90.0; angle -= CircleResolutionDeg)
            {
                AddLineToSplinePoints(panSideFigure.Segments, CirclePoint(angle, thetaMid), false);
            }
        }

        private void DrawPanArrow()
        {
            // panAngleRads holds degrees and is converted here; GetCirclePoint below takes the
            // degree value.
            var angle = panAngleRads * DegToRad;

            panArrowFigure.Segments.Clear();
            // The shaft starts at the projected centre of the upper face.
            panArrowFigure.StartPoint = ToSphere2DCoords(new Point3D(zeroPsi, 0.0, 0.0));

            // The tip lies on radius psiOffset, the field, just inside the rim.
            var panLead = GetCirclePoint(panAngleRads, 0.0, psiOffset);
            // Each barb points back toward the centre from the tip, rotated 25 degrees to one
            // side. For angle 90, with the tip at X 198, both barbs land near X 184.4, with Z at
            // about -6.3 and +6.3.
            var panMid1 = new Point3D(panLead.X + arrowLength * Math.Sin(ArrowPointAngleRads - angle),
                                      panLead.Y, panLead.Z - arrowLength * Math.Cos(ArrowPointAngleRads - angle));
            var panMid2 = new Point3D(panLead.X - arrowLength * Math.Cos(Math.PI / 2 - ArrowPointAngleRads - angle),
                                      panLead.Y, panLead.Z - arrowLength * Math.Sin(Math.PI / 2 - ArrowPointAngleRads - angle));

            // The shaft runs from the start point to the tip, followed by a closed triangle
            // through both barbs.
            AddLineToSplinePoints(panArrowFigure.Segments, panLead);
            AddLineToSplinePoints(panArrowFigure.Segments, panMid1);
            AddLineToSplinePoints(panArrowFigure.Segments, panMid2);
            AddLineToSplinePoints(panArrowFigure.Segments, panLead);

            // Everything here is built at Y 0, so the shadow outline matches the arrow; they
            // differ only by the margins set in UpdatePanArrowMargins.
            arrowShadowFigure.Segments.Clear();
            arrowShadowFigure.StartPoint = ToSphere2DCoords(new Point3D(zeroPsi, 0.0, 0.0));
            panLead = GetCirclePoint(panAngleRads, 0.0, psiOffset);

            var panMid1Flat = new Point3D(panMid1.X, 0.0, panMid1.Z);
            var panMid2Flat = new Point3D(panMid2.X, 0.0, panMid2.Z);

            AddLineToSplinePoints(arrowShadowFigure.Segments, panLead);
            AddLineToSplinePoints(arrowShadowFigure.Segments, panMid1Flat);
            AddLineToSplinePoints(arrowShadowFigure.Segments, panMid2Flat);
            AddLineToSplinePoints(arrowShadowFigure.Segments, panLead);

            UpdatePanArrowMargins();
        }

        private void UpdatePanArrowMargins()
        {
            // The arrow sits on the upper face and its shadow on the lower face.
            panArrow.Margin    = new Thickness(0.0, thetaBot, 0.0, 0.0);
            arrowShadow.Margin = new Thickness(0.0, thetaMid, 0.0, 0.0);
        }

        private void DrawPanLine()
        {
            // The null radius means the rim. Both ends share X and Z, so the projected line is
            // vertical and joins the two faces at the pan angle.
            DrawLine(panLineFigure, GetCirclePoint(panAngleRads, thetaMid), GetCirclePoint(panAngleRads, thetaBot));
        }


        #region Drawing State

        /// <summary>
        /// Canvas ActualHeight, captured by Redraw.
        /// </summary>
        private double    height;
        /// <summary>
        /// Half the canvas width: the centre X and the default circle radius.
        /// </summary>
        private double    zeroPsi;
        /// <summary>
        /// Radius of the arrow tip, two pixels inside the rim.
        /// </summary>
        private double    psiOffset;
        /// <summary>
        /// Y of the upper face; it is at most thetaMid unless clamped at 0.
        /// </summary>
        private double    thetaBot;
        /// <summary>
        /// Y of the lower face, measured from the canvas top.
        /// </summary>
        private double    thetaMid;
        /// <summary>
        /// The last-drawn pan angle, in degrees, compared against PanAngle by UpdatePanAngle.
        /// </summary>
        private double    panAngleRads;
        /// <summary>
        /// The last-drawn start and end angles, compared in UpdateStartAngle and UpdateEndAngle.
        /// </summary>
        private double    startAngle;
        private double    endAngle;
        /// <summary>
        /// The length of each arrowhead barb, 15 percent of zeroPsi.
        /// </summary>
        private double    arrowLength;

        #endregion
    }
}
