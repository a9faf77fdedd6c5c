/*
 * Draws a source's coverage as an arc on a circle sized to the control, with a centre marker at
 * the arc's midpoint, an optional pie fill and an optional dotted full-circle remainder. Angle
 * changes, whether set directly or bound from the data context's arc view model, go through the
 * property callbacks to RecalcPoints, which moves the points of the named path parts. Size changes
 * run UpdateGeometry, which first refreshes the shared _radius and _centre and then repositions
 * the arc, marker and remainder from them. All positions come from AnglePoint, so every piece uses
 * the same clockwise-from-top angle convention.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PRIRORA.Utils;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan {
    /// <summary>
    /// Interaction logic for ThetaPanGraphSourceArcView.xaml
    /// </summary>
    public partial class ThetaPanGraphSourceArcView : UserControl
    {
        /// <summary>
        /// Caps the arc span below a full turn so the arc's end point never coincides with its
        /// start point, where an arc segment has nothing to draw.
        /// </summary>
        private const double MaxAngleDifference = 359.5;

        /// <summary>
        /// Radius and centre are set only by CalcRadius and read by every later point calculation,
        /// so they must be refreshed before points are recomputed.
        /// </summary>
        private double _radius;
        private Point _centre;

        public ThetaPanGraphSourceArcView() {
            // The view model binding is made before the first geometry pass; at this stage
            // ActualWidth and ActualHeight are still zero, so the radius is zero until the first
            // size change recomputes it.
            InitializeComponent();
            BindToViewModel();
            UpdateGeometry();
        }

        #region Dependency properties

        /// <summary>
        /// Changing either angle recalculates the arc and marker points immediately.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(0.0, AngleChanged));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(
            "EndAngle", typeof(double), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(0.0, AngleChanged));

        public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
            "LineBrush", typeof(Brush), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(4.0));

        /// <summary>
        /// Total length of the centre marker, which straddles the circle so half lies inside and
        /// half outside the radius.
        /// </summary>
        public static readonly DependencyProperty CentreLineLengthProperty = DependencyProperty.Register(
            "CentreLineLength", typeof(double), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(18.0, MarkerChanged));

        /// <summary>
        /// Only a change to this property redraws the remainder circle; while it is hidden, size
        /// changes leave the remainder geometry untouched.
        /// </summary>
        public static readonly DependencyProperty RemainderVisibilityProperty = DependencyProperty.Register(
            "RemainderVisibility", typeof(Visibility), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(Visibility.Visible, RemainderChanged));

        public static readonly DependencyProperty RemainderLineWidthProperty = DependencyProperty.Register(
            "RemainderLineWidth", typeof(double), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(2.0));

        public static readonly DependencyProperty RemainderStrokeDashArrayProperty = DependencyProperty.Register(
            "RemainderStrokeDashArray", typeof(DoubleCollection), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(new DoubleCollection(new[] { 1.0, 2.6 })));

        /// <summary>
        /// Switching pie mode recalculates the points so the figure is closed to, or opened from,
        /// the centre.
        /// </summary>
        public static readonly DependencyProperty PieModeProperty = DependencyProperty.Register(
            "PieMode", typeof(bool), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(false, ArcChanged));

        public static readonly DependencyProperty PieFillBrushProperty = DependencyProperty.Register(
            "PieFillBrush", typeof(Brush), typeof(ThetaPanGraphSourceArcView),
            new PropertyMetadata(Brushes.Gray));

        #region CLR properties

        public double StartAngle
        {
            get { return (double) GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }
        
        public double EndAngle
        {
            get { return (double) GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public Brush LineBrush
        {
            get { return (Brush) GetValue(LineBrushProperty); }
            set { SetValue(LineBrushProperty, value); }
        }

        public double LineWidth
        {
            get { return (double) GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public double CentreLineLength
        {
            get { return (double) GetValue(CentreLineLengthProperty); }
            set { SetValue(CentreLineLengthProperty, value); }
        }

        public Visibility RemainderVisibility
        {
            get { return (Visibility) GetValue(RemainderVisibilityProperty); }
            set { SetValue(RemainderVisibilityProperty, value); }
        }

        public double RemainderLineWidth
        {
            get { return (double) GetValue(RemainderLineWidthProperty); }
            set { SetValue(RemainderLineWidthProperty, value); }
        }

        public DoubleCollection RemainderStrokeDashArray
        {
            get { return (DoubleCollection) GetValue(RemainderStrokeDashArrayProperty); }
            set { SetValue(RemainderStrokeDashArrayProperty, value); }
        }

        public bool PieMode
        {
            get { return (bool) GetValue(PieModeProperty); }
            set { SetValue(PieModeProperty, value); }
        }

        public Brush PieFillBrush
        {
            get { return (Brush) GetValue(PieFillBrushProperty); }
            set { SetValue(PieFillBrushProperty, value); }
        }

        #endregion
        #endregion

        #region Logical properties

        /// <summary>
        /// Null whenever the data context is missing or of another type, in which case no angle
        /// bindings are made.
        /// </summary>
        private UIFramework.Assigner.ThetaPan.ThetaPanGraphSourceArcViewModel ArcVm => DataContext as UIFramework.Assigner.ThetaPan.ThetaPanGraphSourceArcViewModel;

        #endregion

        #region Event handlers

        private static void AngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ThetaPanGraphSourceArcView) d).RecalcPoints();
        }

        private static void MarkerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ThetaPanGraphSourceArcView) d).RecalcPoints();
        }

        private static void RemainderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ThetaPanGraphSourceArcView) d).AdjustRemainder();
        }

        private static void ArcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ThetaPanGraphSourceArcView) d).RecalcPoints();
        }

        /// <summary>
        /// Rebinds the angles to the new view model; if the new context is not an arc view model,
        /// any existing bindings stay in place.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            BindToViewModel();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateGeometry();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Binds both angles to the view model's properties of the same name; a null source value
        /// shows as 0 degrees.
        /// </summary>
        private void BindToViewModel() {
            var vm = ArcVm;

            if (vm != null) {
                this.SetBinding(StartAngleProperty, new Binding {
                    Source = vm,
                    Path = new PropertyPath(nameof(vm.StartAngle)),
                    TargetNullValue = 0.0
                });
                this.SetBinding(EndAngleProperty, new Binding {
                    Source = vm,
                    Path = new PropertyPath(nameof(vm.EndAngle)),
                    TargetNullValue = 0.0
                });
            }
        }

        /// <summary>
        /// Determines the point on the circle, relative to the top left corner, given an angle, where the angle is
        /// measured clockwise from upwards vertical
        /// </summary>
        /// <param name="angle">Angle (degrees)</param>
        /// <param name="radius">Radius (defaults to _radius if not specified)</param>
        private Point AnglePoint(double angle, double? radius = null) {
            // Omitting the radius places the point on the main circle; the centre marker passes a
            // shorter or longer radius to reach inside and outside it.
            if (radius == null)
                radius = _radius;

            var angleRadians = System.Math.PI * angle / 180.0;
            // Sin gives the horizontal offset and minus cos the vertical one, because screen Y
            // grows downwards: with centre (50,50) and radius 50, 0 degrees gives (50,0) at the
            // top and 90 degrees gives (100,50) on the right.
            return new Point(_centre.X + radius.Value * System.Math.Sin(angleRadians), _centre.Y - radius.Value * System.Math.Cos(angleRadians));
        }

        private void UpdateGeometry() {
            // The radius must be computed first, because both following steps read _radius and
            // _centre.
            CalcRadius();
            RecalcPoints();
            AdjustRemainder();
        }

        /// <summary>
        /// Sets the graph up so that it fits any shape control it's put in
        /// </summary>
        private void CalcRadius() {
            var w = ActualWidth;
            var h = ActualHeight;

            // The circle fits the smaller dimension and sits in the middle: a 200 by 100 control
            // gives radius 50 and centre (100,50).
            _radius = 0.5 * System.Math.Min(w, h);
            _centre.X = 0.5 * w;
            _centre.Y = 0.5 * h;
            ArcSegment.Size = new Size(_radius, _radius);
        }

        private void RecalcPoints() {
            var start = StartAngle;
            var end = EndAngle;
            // The marker's angle is the midpoint of the angles as given, before the span is
            // capped: start 30 and end 90 give 60.
            var middle = start + 0.5 * (end - start);

            // Ensure we never exceed 360 deg, or it disconnects draw
            if (end > start + MaxAngleDifference)
                end = start + MaxAngleDifference;

            #region Arc

            ArcFigure.StartPoint = AnglePoint(start);
            ArcSegment.Point = AnglePoint(end);
            // Spans over 180 degrees need the longer of the two possible arcs between the
            // endpoints; for example, 0 to 270 sets this to true.
            ArcSegment.IsLargeArc = end - start > 180;

            #endregion
            #region Centre

            // An 18 pixel marker runs from 9 pixels inside the circle to 9 pixels outside it,
            // along the midpoint angle.
            var centreLineRadius = 0.5 * CentreLineLength;
            CentreStartFigure.StartPoint = AnglePoint(middle, _radius - centreLineRadius);
            CentreLineSegment.Point = AnglePoint(middle, _radius + centreLineRadius);

            #endregion
            #region Pie

            if (PieMode) {
                // In pie mode the figure runs from the arc's end to the centre, and closing it
                // adds the edge back to the start, giving a filled wedge.
                PieLineSegment.Point = _centre;
                ArcFigure.IsClosed = true;
                ArcFigure.IsFilled = true;
            }
            else {
                // Outside pie mode the extra line collapses onto the arc's end point, so it has
                // zero length and the open figure shows only the arc.
                PieLineSegment.Point = ArcSegment.Point;
                ArcFigure.IsClosed = false;
                ArcFigure.IsFilled = false;
            }

            #endregion
        }

        private void AdjustRemainder() {
            if (RemainderVisibility == Visibility.Visible) {
                RemainderArcSegment.Size = new Size(_radius, _radius);
                // The remainder is drawn from 0 up to the capped maximum, so it traces almost the
                // whole circle, independent of the current angles.
                RemainderArcFigure.StartPoint = AnglePoint(0.0);
                RemainderArcSegment.Point = AnglePoint(MaxAngleDifference);
            }
        }

        #endregion
    }
}
