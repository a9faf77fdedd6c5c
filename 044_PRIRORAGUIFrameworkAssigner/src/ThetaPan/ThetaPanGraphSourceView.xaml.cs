/*
 * Code-behind for a circular source marker whose rotation centre is kept in step with its diameter
 * and rendered height. A change to Diameter, a size change and construction all run
 * UpdateRotationCentre, which moves the centre of the rotation transform named SourceRotation.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan {
    /// <summary>
    /// Interaction logic for ThetaPanGraphSourceView.xaml
    /// </summary>
    public partial class ThetaPanGraphSourceView {
        public ThetaPanGraphSourceView() {
            InitializeComponent();
            UpdateRotationCentre();
        }

        /// <summary>
        /// Default diameter is 21; any change moves the rotation centre so it stays halfway across
        /// the circle.
        /// </summary>
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register(
            "Diameter", typeof(double), typeof(ThetaPanGraphSourceView),
            new PropertyMetadata(21.0, DiameterChanged));

        public static readonly DependencyProperty OutlineWidthProperty = DependencyProperty.Register(
            "OutlineWidth", typeof(double), typeof(ThetaPanGraphSourceView),
            new PropertyMetadata(2.0));

        public static readonly DependencyProperty FillBrushProperty = DependencyProperty.Register(
            "FillBrush", typeof(Brush), typeof(ThetaPanGraphSourceView),
            new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty OutlineBrushProperty = DependencyProperty.Register(
            "OutlineBrush", typeof(Brush), typeof(ThetaPanGraphSourceView),
            new PropertyMetadata(Brushes.Black));

        public double Diameter
        {
            get { return (double) GetValue(DiameterProperty); }
            set { SetValue(DiameterProperty, value); }
        }

        public double OutlineWidth
        {
            get { return (double) GetValue(OutlineWidthProperty); }
            set { SetValue(OutlineWidthProperty, value); }
        }

        public Brush FillBrush
        {
            get { return (Brush) GetValue(FillBrushProperty); }
            set { SetValue(FillBrushProperty, value); }
        }

        public Brush OutlineBrush
        {
            get { return (Brush) GetValue(OutlineBrushProperty); }
            set { SetValue(OutlineBrushProperty, value); }
        }

        private static void DiameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ThetaPanGraphSourceView) d).UpdateRotationCentre();
        }

        /// <summary>
        /// Height only becomes known after layout, so the vertical rotation centre is refreshed
        /// here; in the constructor ActualHeight is still zero.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
            UpdateRotationCentre();
        }

        private void UpdateRotationCentre() {
            // X follows the diameter rather than the width, and Y follows the actual height:
            // diameter 21 and height 30 give the centre (10.5, 15).
            SourceRotation.CenterX = Diameter * 0.5;
            SourceRotation.CenterY = ActualHeight * 0.5;
        }
    }
}
