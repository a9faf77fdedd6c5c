/*
 * Defines a user control that carries two brush dependency properties, one for the meter text
 * background and one for its border. Both default to null and have no change callbacks, so the
 * control's own code never reacts to them. They take effect only where XAML binds to them or uses
 * them in a template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class MeterTextDisplayControl : UserControl
    {
        public MeterTextDisplayControl()
        {
        }

        public static readonly DependencyProperty MeterTextBackgroundBrushProperty =
            DependencyProperty.Register(nameof(MeterTextBackgroundBrush),
                typeof(Brush), typeof(MeterTextDisplayControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty MeterTextBorderBrushProperty =
            DependencyProperty.Register(nameof(MeterTextBorderBrush),
                typeof(Brush), typeof(MeterTextDisplayControl),
                new PropertyMetadata(null));

        /// <summary>
        /// This CLR wrapper only forwards to GetValue and SetValue. Bindings and styles write the
        /// dependency property directly and skip this setter, so any logic added here would not run
        /// for them.
        /// </summary>
        public Brush MeterTextBackgroundBrush
        {
            get => (Brush)this.GetValue(MeterTextBackgroundBrushProperty);
            set => this.SetValue(MeterTextBackgroundBrushProperty, value);
        }

        public Brush MeterTextBorderBrush
        {
            get => (Brush)this.GetValue(MeterTextBorderBrushProperty);
            set => this.SetValue(MeterTextBorderBrushProperty, value);
        }
    }
}
