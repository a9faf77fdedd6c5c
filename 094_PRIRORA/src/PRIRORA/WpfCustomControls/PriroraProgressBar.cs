using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary> Subclassed Progress Bar that adds functionality for various modes of operation and centrepoints</summary>
    public class PriroraProgressBar : ProgressBar
    {
        /// <summary> Default Mode of operation </summary>
        public const RangeControlMode DefaultMode = RangeControlMode.MinToMax;

        /// <summary> Default centrepoint control </summary>
        public const double DefaultCentreOffset = 0.5;

        /// <summary> Gets/Sets the Bar Value</summary>
        public static readonly DependencyProperty BarValueProperty =
            DependencyProperty.Register("BarValue", typeof(double), typeof(PriroraProgressBar), new PropertyMetadata(0.0, (d, e) => ((PriroraProgressBar)d).OnBarValueChanged()));
        /// <summary> Mode of operation </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(RangeControlMode), typeof(PriroraProgressBar), new PropertyMetadata(RangeControlMode.MinToMax, (d, e) => ((PriroraProgressBar)d).OnModeOfOperationChanged()));

        /// <summary> Growth of the progress bar </summary>
        public static readonly DependencyProperty ProgressDirectionProperty =
            DependencyProperty.Register("ProgressDirection", typeof(ProgressBarGrowthDirection), typeof(PriroraProgressBar), new PropertyMetadata(ProgressBarGrowthDirection.CentreToMaximum));

        /// <summary> Width of the left of the rate of change. </summary>
        public static readonly DependencyProperty LeftWidthProperty =
            DependencyProperty.Register("LeftWidth", typeof(GridLength), typeof(PriroraProgressBar), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary> Width of the right of the rate of change. </summary>
        public static readonly DependencyProperty RightWidthProperty =
            DependencyProperty.Register("RightWidth", typeof(GridLength), typeof(PriroraProgressBar), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        /// <summary> Offsets the start of the progress bar </summary>
        public static readonly DependencyProperty CentreOffsetProperty =
            DependencyProperty.Register("CentreOffset", typeof(double), typeof(PriroraProgressBar), new PropertyMetadata(DefaultCentreOffset, (d, e) => ((PriroraProgressBar)d).OnCentreOffsetChanged()));

        /// <summary> Actual value in MinToMax mode</summary>
        public double BarValue
        {
            get { return (double)GetValue(BarValueProperty); }
            set { SetValue(BarValueProperty, value); }
        }

        /// <summary> If the bar value has been changed, update the value</summary>
        private void OnBarValueChanged()
        {
            UpdateCentreOffsetRelatedProperties();
        }

        /// <summary> Mode of operation </summary>
        public RangeControlMode Mode
        {
            get { return (RangeControlMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary> The direction of the progress bar </summary>
        public ProgressBarGrowthDirection ProgressDirection
        {
            get { return (ProgressBarGrowthDirection)GetValue(ProgressDirectionProperty); }
            set { SetValue(ProgressDirectionProperty, value); }
        }

        /// <summary> Width of the left of the rate of change. </summary>
        public GridLength LeftWidth
        {
            get { return (GridLength)GetValue(LeftWidthProperty); }
            set { SetValue(LeftWidthProperty, value); }
        }

        /// <summary> Width of the right of the rate of change. </summary>
        public GridLength RightWidth
        {
            get { return (GridLength)GetValue(RightWidthProperty); }
            set { SetValue(RightWidthProperty, value); }
        }

        /// <summary> Offsets the start of the progress bar </summary>
        public double CentreOffset
        {
            get { return (double)GetValue(CentreOffsetProperty); }
            set { SetValue(CentreOffsetProperty, value); }
        }

        static PriroraProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PriroraProgressBar),
                new FrameworkPropertyMetadata(typeof(PriroraProgressBar)));
        }

        /// <summary> Reset the left right sizes of the centre progress bars</summary>
        private void OnCentreOffsetChanged()
        {
            UpdateCentreOffsetRelatedProperties();
        }

        /// <summary>
        /// Splits the two star columns at CentreOffset. Example: 0.25 gives 0.5* to 1.5*, a quarter
        /// of the width on the left. Every input change reruns this, which recomputes Value.
        /// </summary>
        private void UpdateCentreOffsetRelatedProperties()
        {
            LeftWidth = new GridLength(CentreOffset * 2, GridUnitType.Star);
            RightWidth = new GridLength((1 - CentreOffset) * 2, GridUnitType.Star);

            ChangeProgressBarValue();
        }

        /// <summary> If the mode of operation has been changed, update the value</summary>
        private void OnModeOfOperationChanged()
        {
            UpdateCentreOffsetRelatedProperties();
        }

        private void ChangeProgressBarValue()
        {
            // Centre value in the Minimum to Maximum range. Example: Min 0, Max 100, offset 0.3
            // gives 30.
            var middle = Minimum + (Maximum - Minimum) * CentreOffset;
            // The "at centre" band is 1% of Maximum on each side. It is 0 wide when Maximum is 0.
            var tolerance = Maximum * 0.01;

            switch (Mode)
            {
                case RangeControlMode.MinToMax:
                    Value = BarValue;
                    break;
                case RangeControlMode.NulledSpreadAbsolute:
                    // Example: Max 100, BarValue 30 gives |100 - 60| = 40. BarValue at Max/2 gives
                    // 0.
                    Value = Math.Abs(Maximum - 2 * BarValue);
                    break;
                case RangeControlMode.NulledSpread:
                    // Similar to MinToMax
                    Value = BarValue;
                    break;
                case RangeControlMode.MaxToMin:
                    Value = Maximum - BarValue;
                    break;
                case RangeControlMode.Nulled:
                    // Scales the distance from centre to the half on its side. Example: middle 30,
                    // offset 0.3, BarValue 65 gives 35 / 0.7 = 50, i.e. 50% toward Maximum. An
                    // offset of 0 or 1 divides by zero on one side.
                    var shift = BarValue - middle;

                    if (shift >= 0)
                    {
                        ProgressDirection = ProgressBarGrowthDirection.CentreToMaximum;
                        Value = shift / (1 - CentreOffset);
                    }
                    else
                    {
                        ProgressDirection = ProgressBarGrowthDirection.CentreToMinumum;
                        Value = -shift / CentreOffset;
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported mode of operation");
            }

            // These flags are recomputed in every mode, not only in Nulled.
            IsBarValueGreaterThanCentreOffset = BarValue > middle;
            IsBarValueAtCentreOffset = BarValue > (middle - tolerance) && BarValue < (middle + tolerance);
        }

        public static readonly DependencyProperty IsBarValueGreaterThanCentreOffsetProperty =
            DependencyProperty.Register("IsBarValueGreaterThanCentreOffset", typeof(bool), typeof(PriroraProgressBar), new PropertyMetadata(false));

        public bool IsBarValueGreaterThanCentreOffset
        {
            get { return (bool)GetValue(IsBarValueGreaterThanCentreOffsetProperty); }
            private set { SetValue(IsBarValueGreaterThanCentreOffsetProperty, value); }
        }

        public static readonly DependencyProperty IsBarValueAtCentreOffsetProperty =
            DependencyProperty.Register("IsBarValueAtCentreOffset", typeof(bool), typeof(PriroraProgressBar), new PropertyMetadata(false));

        public bool IsBarValueAtCentreOffset
        {
            get { return (bool)GetValue(IsBarValueAtCentreOffsetProperty); }
            private set { SetValue(IsBarValueAtCentreOffsetProperty, value); }
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);

            UpdateCentreOffsetRelatedProperties();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);

            UpdateCentreOffsetRelatedProperties();
        }
    }
}
