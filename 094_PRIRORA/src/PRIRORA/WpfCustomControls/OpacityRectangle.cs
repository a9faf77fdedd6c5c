using System;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A rectangle laid over a meter image from the top down, Value device-independent units tall,
    /// which dims the unlit part of the meter.
    /// </summary>
    public class OpacityRectangle : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(OpacityRectangle),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(OpacityRectangle),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(0xC0, 0, 0, 0)), FrameworkPropertyMetadataOptions.AffectsRender));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double height = Math.Max(0, Math.Min(Value, ActualHeight));
            drawingContext.DrawRectangle(Fill, null, new Rect(0, 0, ActualWidth, height));
        }
    }
}
