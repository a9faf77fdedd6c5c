/*
 * Draws a small panner preview rectangle whose size and offset follow the display parameters that
 * ParamsCalculator raises. It colours the rectangle red or green depending on whether the
 * horizontal spread is inverted. MinXYRangeDisplaySize is forwarded to the calculator whenever it
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIFramework.Assigner.Converters;


namespace PRIRORA.GUIFramework.Assigner
{
    public partial class MiniPannerGraphView
    {
        /// <summary>
        /// Looked up once for all instances from application resources. TryFindResource returns
        /// null for a missing key, which would leave the fill empty.
        /// </summary>
        private static readonly SolidColorBrush s_redBrush = (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");
        private static readonly SolidColorBrush s_greenBrush = (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");

        public static readonly DependencyProperty ChangeColorIfWidthInvertedProperty =
            DependencyProperty.Register("ChangeColorIfWidthInverted", typeof(bool),
            typeof(MiniPannerGraphView), new PropertyMetadata(true));

        /// <summary>
        /// This class never sends the default of 3 to the calculator, because the callback runs
        /// only when the value changes.
        /// </summary>
        public static readonly DependencyProperty MinXYRangeDisplaySizeProperty = DependencyProperty.Register
            ("MinXYRangeDisplaySize", typeof(int), typeof(MiniPannerGraphView), new PropertyMetadata(3,
            (d, e) => ((MiniPannerGraphView)d).MinXYRangeDisplaySizePropertyChanged(e)));

        public MiniPannerGraphView()
        {
            InitializeComponent();
            ParamsCalculator.DisplayParamsChanged += PanDisplayParamsChanged;
        }

        public bool ChangeColorIfWidthInverted
        {
            get { return (bool)GetValue(ChangeColorIfWidthInvertedProperty); }
            set { SetValue(ChangeColorIfWidthInvertedProperty, value); }
        }
        public int MinXYRangeDisplaySize
        {
            get { return (int)GetValue(MinXYRangeDisplaySizeProperty); }
            set { SetValue(MinXYRangeDisplaySizeProperty, value); }
        }

        protected virtual void
            MinXYRangeDisplaySizePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ParamsCalculator.SetMinXYDisplayRange((int)e.NewValue);
        }

        /// <summary>
        /// Events whose args are not PanDisplayParamsEventArgs are ignored. The offsets become left
        /// and top margins, so the rectangle is positioned from the top-left corner.
        /// </summary>
        private void PanDisplayParamsChanged(object sender, EventArgs e)
        {
            var args = e as PanDisplayParamsEventArgs;
            if (args == null) return;

            RectanglePanDisplay.Width = args.Params.Width;
            RectanglePanDisplay.Height = args.Params.Height;
            RectanglePanDisplay.Margin = new Thickness(args.Params.XOffset, args.Params.YOffset, 0, 0);

            // With the flag off, the fill keeps whatever brush it last had.
            if (ChangeColorIfWidthInverted)
            {
                UpdateFill(args.Params.XSpreadInverted);
            }
        }

        private void UpdateFill(bool xSpreadInverted)
        {
            RectanglePanDisplay.Fill = xSpreadInverted ? s_redBrush : s_greenBrush;
        }
    }
}
