/*
 * Maps the numeric value of a range drag control onto a knob rotation angle, and adds touch-glow
 * and LED-colour settings for the template. Angle comes from a linear map of Minimum..Maximum onto
 * AngleMin..AngleMax. It is recomputed whenever the value, either range limit or either angle
 * limit changes. Outside code can only read Angle; it is written here through the property key.
 * Changing LedColour raises a bubbling LedColourChanged routed event so ancestors can react.
 */
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.WpfCustomControls
{
    public class RotaryEncoder : DragRangeControl
    {
        /// <summary>
        /// Points the default style key at this type so the theme style keyed on RotaryEncoder
        /// supplies the template.
        /// </summary>
        static RotaryEncoder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RotaryEncoder), new FrameworkPropertyMetadata(typeof(RotaryEncoder)));
        }

        public RotaryEncoder()
        {
        }

        public const LedColourType DefaultLedColour = LedColourType.NotSet;

        public static readonly DependencyProperty TouchGlowDisabledProperty =
            DependencyProperty.Register("TouchGlowDisabled", typeof(bool), typeof(RotaryEncoder), new PropertyMetadata(false));

        public static readonly DependencyProperty TouchGlowProperty =
            DependencyProperty.Register("TouchGlow", typeof(bool), typeof(RotaryEncoder), new PropertyMetadata(false));

        public static readonly DependencyProperty LedColourProperty = DependencyProperty.Register(
            "LedColour", typeof(LedColourType), typeof(RotaryEncoder),
            new FrameworkPropertyMetadata(DefaultLedColour, OnLedColourChanged));

        public static readonly RoutedEvent LedColourChangedEvent =
            EventManager.RegisterRoutedEvent("LedColourChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(RotaryEncoder));

        /// <summary>
        /// The key is internal, so only this assembly can set Angle; everyone else reads it through
        /// AngleProperty.
        /// </summary>
        internal static readonly DependencyPropertyKey AnglePropertyKey = DependencyProperty.RegisterReadOnly("Angle", typeof(double), typeof(RotaryEncoder), new PropertyMetadata(0.0));
        public static readonly DependencyProperty AngleProperty = AnglePropertyKey.DependencyProperty;

        public bool TouchGlowDisabled
        {
            get => (bool)GetValue(TouchGlowDisabledProperty);
            set => SetValue(TouchGlowDisabledProperty, value);
        }

        public bool TouchGlow
        {
            get => (bool)GetValue(TouchGlowProperty);
            set => SetValue(TouchGlowProperty, value);
        }

        public LedColourType LedColour
        {
            get => (LedColourType)GetValue(LedColourProperty);
            set => SetValue(LedColourProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the effective value actually changes, so assigning the same
        /// colour again raises no event.
        /// </summary>
        private static void OnLedColourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RotaryEncoder)d).RaiseLedColourChangedEvent();
        }

        public event RoutedEventHandler LedColourChanged
        {
            add => AddHandler(LedColourChangedEvent, value);
            remove => RemoveHandler(LedColourChangedEvent, value);
        }

        private void RaiseLedColourChangedEvent()
        {
            RaiseEvent(new RoutedEventArgs(LedColourChangedEvent));
        }

        public double Angle
        {
            get => (double)GetValue(AngleProperty);
            private set => SetValue(AnglePropertyKey, value);
        }

        /// <summary>
        /// Linear interpolation: with Minimum 0, Maximum 10, AngleMin -135, AngleMax 135 and value
        /// 5 the result is -135 + 270·5/10 = 0. Equal limits return AngleMin so the division by
        /// zero is never reached. Values outside Minimum..Maximum are not clamped here.
        /// </summary>
        protected double GetAngle(double value)
        {
            if (!Maximum.Equals(Minimum))
            {
                return AngleMin + ((AngleMax - AngleMin) * (value - Minimum)) / (Maximum - Minimum);
            }

            return AngleMin;
        }

        /// <summary>
        /// While disabled, Angle keeps its last value. None of the overrides below react to
        /// IsEnabled itself, so the angle catches up on the next value or limit change.
        /// </summary>
        private void UpdateAngle()
        {
            if (IsEnabled)
            {
                Angle = GetAngle(Value);
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            UpdateAngle();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            UpdateAngle();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            UpdateAngle();
        }

        protected override void OnAngleMinChanged()
        {
            base.OnAngleMinChanged();
            UpdateAngle();
        }

        protected override void OnAngleMaxChanged()
        {
            base.OnAngleMaxChanged();
            UpdateAngle();
        }
    }
}
