/*
 * Declares a WPF UserControl that carries six styling dependency properties for a meter bar: an
 * overlay effect, a background brush, a border thickness and brush, and overload and offline
 * brushes. Each CLR property only wraps GetValue and SetValue on its registered
 * DependencyProperty, so its value can come from bindings, styles or templates. The class reads
 * none of these values itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class MeterBarControl : UserControl
    {
        /// <summary>
        /// Defaults to null, so no effect is set until a style, binding or setter supplies one.
        /// </summary>
        public static readonly DependencyProperty OverlayEffectProperty =
            DependencyProperty.Register("OverlayEffect", typeof (Effect),
                typeof (MeterBarControl), new PropertyMetadata(null));


        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof (Brush),
                typeof (MeterBarControl), new PropertyMetadata(null));

        /// <summary>
        /// The default must be the double literal 0.0, because WPF throws on registration when a
        /// default value does not match the property type.
        /// </summary>
        public static readonly DependencyProperty BarBorderThicknessProperty =
            DependencyProperty.Register("BarBorderThickness", typeof(double), 
                typeof(MeterBarControl), new PropertyMetadata (0.0));

        public static readonly DependencyProperty BarBorderBrushProperty =
            DependencyProperty.Register("BarBorderBrush", typeof(Brush),
                typeof(MeterBarControl), new PropertyMetadata(null));

        /// <summary>
        /// The brush properties all default to null until a style, binding or setter supplies a
        /// value.
        /// </summary>
        public static readonly DependencyProperty OverloadBrushProperty =
            DependencyProperty.Register("OverloadBrush", typeof (Brush),
                typeof (MeterBarControl), new PropertyMetadata(null));

        public static readonly DependencyProperty OfflineBrushProperty =
            DependencyProperty.Register("OfflineBrush", typeof (Brush),
                typeof (MeterBarControl), new PropertyMetadata(null));


        public MeterBarControl()
        {
        }

        public Effect OverlayEffect
        {
            get { return (Effect)GetValue(OverlayEffectProperty); }
            set { SetValue(OverlayEffectProperty, value); }
        }

        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        public double BarBorderThickness
        {
            // The cast to double is always valid, because the registered default is already a
            // double.
            get { return (double)GetValue(BarBorderThicknessProperty); }
            set { SetValue(BarBorderThicknessProperty, value); }
        }

        public Brush BarBorderBrush
        {
            get { return (Brush)GetValue(BarBorderBrushProperty); }
            set { SetValue(BarBorderBrushProperty, value); }
        }

        public Brush OverloadBrush
        {
            get { return (Brush)GetValue(OverloadBrushProperty); }
            set { SetValue(OverloadBrushProperty, value); }
        }

        public Brush OfflineBrush
        {
            get { return (Brush)GetValue(OfflineBrushProperty); }
            set { SetValue(OfflineBrushProperty, value); }
        }
    }

}
