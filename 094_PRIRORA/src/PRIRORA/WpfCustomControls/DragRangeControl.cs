using System.Windows;
using System.Windows.Controls.Primitives;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Range control whose value is shown as an angle between AngleMin and AngleMax (the base of
    /// RotaryEncoder); subclasses follow changes of the angle limits through the On...Changed hooks.
    /// </summary>
    public class DragRangeControl : RangeBase
    {
        public static readonly DependencyProperty AngleMinProperty = DependencyProperty.Register(
            "AngleMin", typeof(double), typeof(DragRangeControl),
            new PropertyMetadata(-135.0, (d, e) => ((DragRangeControl)d).OnAngleMinChanged()));

        public static readonly DependencyProperty AngleMaxProperty = DependencyProperty.Register(
            "AngleMax", typeof(double), typeof(DragRangeControl),
            new PropertyMetadata(135.0, (d, e) => ((DragRangeControl)d).OnAngleMaxChanged()));

        public double AngleMin
        {
            get => (double)GetValue(AngleMinProperty);
            set => SetValue(AngleMinProperty, value);
        }

        public double AngleMax
        {
            get => (double)GetValue(AngleMaxProperty);
            set => SetValue(AngleMaxProperty, value);
        }

        protected virtual void OnAngleMinChanged()
        {
        }

        protected virtual void OnAngleMaxChanged()
        {
        }
    }
}
