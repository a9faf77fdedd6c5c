/*
 * Extends the rotary encoder with data for drawing a scale: end labels, units, a step count, a
 * crosses-zero flag, and the angle at which a chosen zero position sits. ScaleZeroAngle is found
 * by mapping ScaleZeroPosition through the base GetAngle and keeping it within the angle limits.
 * It is recomputed at construction, when ScaleZeroPosition changes, and when Minimum, Maximum,
 * AngleMin or AngleMax change. The other scale properties are only stored and have no callbacks
 * here.
 */
using System.Windows;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.WpfCustomControls
{
    public class ScaledRotaryEncoder : RotaryEncoder
    {
        /// <summary>
        /// Default values fire no change callbacks, so ScaleZeroAngle is computed here once for the
        /// initial settings.
        /// </summary>
        public ScaledRotaryEncoder()
        {
            UpdateAngle();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Matches on registered property names, so a property registered under another name
            // will not match. RotaryEncoder's own overrides refresh Angle; this branch refreshes
            // only ScaleZeroAngle.
            switch (e.Property.Name)
            {
                case "Minimum":
                case "Maximum":
                case "AngleMin":
                case "AngleMax":
                    UpdateAngle();
                    break;
            }
        }

        /// <summary>
        /// Registered as "ScaleZeroPosition" to match its CLR wrapper, although the field is named
        /// ZeroPositionProperty.
        /// </summary>
        public static readonly DependencyProperty ZeroPositionProperty = DependencyProperty.Register(
            "ScaleZeroPosition", typeof(double), typeof(ScaledRotaryEncoder),
            new PropertyMetadata(0.0, ZeroPositionChanged));

        public static readonly DependencyProperty ScaleZeroAngleProperty = DependencyProperty.Register(
            "ScaleZeroAngle", typeof(double), typeof(ScaledRotaryEncoder), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ScaleCrossesZeroProperty = DependencyProperty.Register(
            "ScaleCrossesZero", typeof(bool), typeof(ScaledRotaryEncoder), new PropertyMetadata(false));

        public static readonly DependencyProperty ScaleMinStrProperty = DependencyProperty.Register(
            "ScaleMinStr", typeof(string), typeof(ScaledRotaryEncoder), new PropertyMetadata(""));

        public static readonly DependencyProperty ScaleMaxStrProperty = DependencyProperty.Register(
            "ScaleMaxStr", typeof(string), typeof(ScaledRotaryEncoder), new PropertyMetadata(""));

        public static readonly DependencyProperty ScaleUnitsProperty = DependencyProperty.Register(
            "ScaleUnits", typeof(string), typeof(ScaledRotaryEncoder), new PropertyMetadata(""));

        public static readonly DependencyProperty NumStepsProperty = DependencyProperty.Register(
            "NumSteps", typeof(NumStepsOnScale), typeof(ScaledRotaryEncoder), new PropertyMetadata(NumStepsOnScale.Ten));

        public double ScaleZeroPosition
        {
            get => (double)GetValue(ZeroPositionProperty);
            set => SetValue(ZeroPositionProperty, value);
        }

        /// <summary>
        /// A change of ScaleZeroPosition recomputes ScaleZeroAngle; changes to Minimum,
        /// Maximum or the angle limits are handled in OnPropertyChanged.
        /// </summary>
        private static void ZeroPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScaledRotaryEncoder)d).UpdateAngle();
        }

        /// <summary>
        /// Separate from RotaryEncoder's private UpdateAngle and leaves Angle untouched. Take
        /// Minimum -10, Maximum 10, AngleMin -150 and AngleMax 150. A zero position of 0 gives 0°.
        /// A zero position of 20 maps to -150 + 300·30/20 = 300°, which RangeLimit brings back to
        /// 150.
        /// </summary>
        private void UpdateAngle()
        {
            var zeroAngle = GetAngle(ScaleZeroPosition);
            ScaleZeroAngle = zeroAngle.RangeLimit(AngleMin, AngleMax);
        }

        /// <summary>
        /// Has a public setter, but the next recompute overwrites any value written from outside.
        /// </summary>
        public double ScaleZeroAngle
        {
            get => (double)GetValue(ScaleZeroAngleProperty);
            set => SetValue(ScaleZeroAngleProperty, value);
        }

        public bool ScaleCrossesZero
        {
            get => (bool)GetValue(ScaleCrossesZeroProperty);
            set => SetValue(ScaleCrossesZeroProperty, value);
        }

        public string ScaleMinStr
        {
            get => (string)GetValue(ScaleMinStrProperty);
            set => SetValue(ScaleMinStrProperty, value);
        }

        public string ScaleMaxStr
        {
            get => (string)GetValue(ScaleMaxStrProperty);
            set => SetValue(ScaleMaxStrProperty, value);
        }

        public string ScaleUnits
        {
            get => (string)GetValue(ScaleUnitsProperty);
            set => SetValue(ScaleUnitsProperty, value);
        }

        public NumStepsOnScale NumSteps
        {
            get => (NumStepsOnScale)GetValue(NumStepsProperty);
            set => SetValue(NumStepsProperty, value);
        }

        /// <summary>
        /// Step counts offered for the scale; NumSteps defaults to Ten.
        /// </summary>
        public enum NumStepsOnScale
        {
            Seven,
            Eight,
            Ten,
            Fourteen
        }
    }
}
