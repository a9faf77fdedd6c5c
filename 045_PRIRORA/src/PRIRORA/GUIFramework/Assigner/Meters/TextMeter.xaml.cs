/*
 * Shows a metered value as text and colours it by where the value falls against an optional target
 * range. Each display refresh runs UpdateDisplay, which classifies the value as below, within or
 * above the range. The private ValRelToTarg setter stores that result, and only when it changes
 * does UpdateValueTextBrush pick CurrentValueTextBrush from the under, over or default brush.
 * Offset changes are pushed into the MeteredValue before redrawing. LabelTextPosition rearranges
 * the value and label text blocks in their grid.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A meter that displays a value as text. It can have its own brush and value label and can
    /// indicate whether that value lies inside or outside a target range.
    /// </summary>
    public partial class TextMeter
    {
        /// <summary>
        /// Result of comparing the current value with TargetRange; a null in the nullable field
        /// means no comparison was possible.
        /// </summary>
        private enum ValueRelativeToTarget
        {
            Below = 0,
            Within = 1,
            Above = 2
        }

        /// <summary>
        /// Where the label text sits relative to the value text; UpdateLabelPosition applies it.
        /// </summary>
        public enum LabelPosition
        {
            Bottom,
            Right
        }

        #region Private fields

        /// <summary>
        /// Last classification, kept so the brush is recalculated only when the classification
        /// actually changes.
        /// </summary>
        private ValueRelativeToTarget? _valRelToTarg;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty MeterBorderThicknessProperty =
            DependencyProperty.Register("MeterBorderThickness",
                typeof(Thickness),
                typeof(TextMeter),
                new PropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty LabelTextPositionProperty =
            DependencyProperty.Register("LabelTextPosition",
                typeof(LabelPosition),
                typeof(TextMeter),
                new PropertyMetadata(LabelPosition.Bottom, (d, e) => ((TextMeter)d).UpdateLabelPosition()));

        /// <summary>
        /// Copies the new offset into the MeteredValue and redraws at once instead of waiting for
        /// the next refresh.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset",
                typeof (double),
                typeof (TextMeter),
                new PropertyMetadata(0.0, (d, e) =>
                {
                    var meter = (TextMeter)(d);

                    meter.MeteredValue.Offset = meter.Offset;

                    meter.UpdateDisplay();
                }));

        /// <summary>
        /// Changing the range reruns UpdateDisplay, so the classification and brush follow
        /// immediately.
        /// </summary>
        public static readonly DependencyProperty TargetRangeProperty =
            DependencyProperty.Register("TargetRange",
                typeof (double[]),
                typeof (TextMeter),
                new PropertyMetadata(null, (d, e) => ((TextMeter)d).UpdateDisplay()));

        /// <summary>
        /// All three brush inputs recompute CurrentValueTextBrush. UnderTargetBrush and
        /// OverTargetBrush default to null, and a null brush falls back to DefaultValueTextBrush.
        /// </summary>
        public static readonly DependencyProperty OverTargetBrushProperty =
            DependencyProperty.Register("OverTargetBrush",
                typeof (System.Windows.Media.SolidColorBrush),
                typeof (TextMeter),
                new PropertyMetadata(null, (d, e) => ((TextMeter)d).UpdateValueTextBrush()));

        public static readonly DependencyProperty UnderTargetBrushProperty =
            DependencyProperty.Register("UnderTargetBrush",
                typeof (System.Windows.Media.SolidColorBrush),
                typeof (TextMeter),
                new PropertyMetadata(null, (d, e) => ((TextMeter)d).UpdateValueTextBrush()));

        public static readonly DependencyProperty DefaultValueTextBrushProperty =
            DependencyProperty.Register("DefaultValueTextBrush",
                typeof (System.Windows.Media.SolidColorBrush),
                typeof (TextMeter),
                new PropertyMetadata(System.Windows.Media.Brushes.Transparent, (d, e) => ((TextMeter)d).UpdateValueTextBrush()));

        /// <summary>
        /// Output brush with no change callback. UpdateValueTextBrush overwrites any direct
        /// assignment at the next classification or brush change.
        /// </summary>
        public static readonly DependencyProperty CurrentValueTextBrushProperty =
            DependencyProperty.Register("CurrentValueTextBrush",
                typeof (System.Windows.Media.SolidColorBrush),
                typeof (TextMeter),
                new PropertyMetadata(System.Windows.Media.Brushes.Transparent));

        #endregion

        #region Properties

        public Thickness MeterBorderThickness
        {
            get => (Thickness)GetValue(MeterBorderThicknessProperty);
            set => SetValue(MeterBorderThicknessProperty, value);
        }

        public LabelPosition LabelTextPosition
        {
            get => (LabelPosition)GetValue(LabelTextPositionProperty);
            set => SetValue(LabelTextPositionProperty, value);
        }

        public double Offset
        {
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public double[] TargetRange
        {
            get => (double[])GetValue(TargetRangeProperty);
            set
            {
                // Only null or a two-element array with min <= max is stored; anything else is
                // ignored without error, so [5, 1] or [1, 2, 3] leaves the previous range in
                // place. && binds tighter than ||, so a null value never reaches the Length check.
                // A binding or SetValue call does not go through this setter, which is why
                // UpdateDisplay checks the length again.
                if (value == null || value.Length == 2 && value[0] <= value[1])
                {
                    SetValue(TargetRangeProperty, value);
                }
            }
        }

        public System.Windows.Media.SolidColorBrush OverTargetBrush
        {
            get => (System.Windows.Media.SolidColorBrush)GetValue(OverTargetBrushProperty);
            set => SetValue(OverTargetBrushProperty, value);
        }

        public System.Windows.Media.SolidColorBrush UnderTargetBrush
        {
            get => (System.Windows.Media.SolidColorBrush)GetValue(UnderTargetBrushProperty);
            set => SetValue(UnderTargetBrushProperty, value);
        }

        public System.Windows.Media.SolidColorBrush DefaultValueTextBrush
        {
            get => (System.Windows.Media.SolidColorBrush)GetValue(DefaultValueTextBrushProperty);
            set => SetValue(DefaultValueTextBrushProperty, value);
        }

        public System.Windows.Media.SolidColorBrush CurrentValueTextBrush
        {
            get => (System.Windows.Media.SolidColorBrush)GetValue(CurrentValueTextBrushProperty);
            set => SetValue(CurrentValueTextBrushProperty, value);
        }

        /// <summary>
        /// Write-only. Assigning the same classification does nothing, so the brush is not
        /// reassigned on every refresh.
        /// </summary>
        private ValueRelativeToTarget? ValRelToTarg
        {
            set
            {
                if (_valRelToTarg != value)
                {
                    _valRelToTarg = value;
                    UpdateValueTextBrush();
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Takes a MeteredValue configured by the caller or a subclass; the parameterless
        /// constructor supplies its own.
        /// </summary>
        public TextMeter(MeteredValue meteredValue)
        {
            MeteredValue = meteredValue; // set this first, so that effects don't have to be triggered when the Offset property is set
            // The Offset change callback only runs on a later change, so the current Offset is
            // copied into the MeteredValue here.
            MeteredValue.Offset = Offset;
            // Initialises CurrentValueTextBrush to DefaultValueTextBrush, as no classification
            // exists yet.
            UpdateValueTextBrush();
            InitializeComponent();
        }

        /// <summary>
        /// Default meter: a filtered current value summed over all slots, with -140 as the reading
        /// that is shown as the null display.
        /// </summary>
        public TextMeter() : this(new MeteredValue { NullValue = -140, ConversionMethod = MeteredValue.SlotValueConversionMethod.FilteredCurrent, CombinationMethod = MeteredValue.MultiSlotCombinationMethod.SumAll })
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Below uses UnderTargetBrush and Above uses OverTargetBrush, each falling back to
        /// DefaultValueTextBrush when null. Within and no classification both use the default.
        /// </summary>
        private void UpdateValueTextBrush()
        {
            if (_valRelToTarg.HasValue)
            {
                switch (_valRelToTarg.GetValueOrDefault())
                {
                    case ValueRelativeToTarget.Below:
                        CurrentValueTextBrush = UnderTargetBrush ?? DefaultValueTextBrush;
                        break;
                    case ValueRelativeToTarget.Above:
                        CurrentValueTextBrush = OverTargetBrush ?? DefaultValueTextBrush;
                        break;
                    default:
                        CurrentValueTextBrush = DefaultValueTextBrush;
                        break;
                }
            }
            else
            {
                CurrentValueTextBrush = DefaultValueTextBrush;
            }
        }

        /// <summary>
        /// Lets the base implementation refresh the value text first, then classifies the same
        /// MeteredValue reading against TargetRange.
        /// </summary>
        protected override void UpdateDisplay()
        {
            base.UpdateDisplay();

            if (MeteredValue == null)
            {
                ValRelToTarg = null;
                return;
            }

            var value = MeteredValue.Value;
            var targ = TargetRange;
            // There is no classification when the value is the null marker, when no range is set,
            // or when a range of the wrong length was set through SetValue; the brush then reverts
            // to the default.
            if (value.Equals(MeteredValue.NullValue) || targ == null || targ.Length != 2)
            {
                ValRelToTarg = null;
            }
            else
            {
                // Both ends count as within. With TargetRange [-20, -10], -25 is Below, -20 and
                // -10 are Within, and -9.5 is Above.
                ValRelToTarg = value < targ[0] ? ValueRelativeToTarget.Below : value > targ[1] ? ValueRelativeToTarget.Above : ValueRelativeToTarget.Within;
            }
        }
        
        /// <summary>
        /// Bottom puts the value in row 1 and the label in row 2, each spanning four columns. Right
        /// puts the value in column 1 and the label in column 2, each spanning four rows. This runs
        /// only from the LabelTextPosition change callback, never for the initial default.
        /// </summary>
        private void UpdateLabelPosition()
        {
            if (LabelTextPosition == LabelPosition.Bottom)
            {
                valueTextBlock.SetValue(Grid.RowProperty, 1);
                valueTextBlock.SetValue(Grid.RowSpanProperty, 1);
                valueTextBlock.SetValue(Grid.ColumnProperty, 0);
                valueTextBlock.SetValue(Grid.ColumnSpanProperty, 4);

                labelTextBlock.SetValue(Grid.RowProperty, 2);
                labelTextBlock.SetValue(Grid.RowSpanProperty, 1);
                labelTextBlock.SetValue(Grid.ColumnProperty, 0);
                labelTextBlock.SetValue(Grid.ColumnSpanProperty, 4);
            }
            else
            {
                valueTextBlock.SetValue(Grid.RowProperty, 0);
                valueTextBlock.SetValue(Grid.RowSpanProperty, 4);
                valueTextBlock.SetValue(Grid.ColumnProperty, 1);
                valueTextBlock.SetValue(Grid.ColumnSpanProperty, 1);

                labelTextBlock.SetValue(Grid.RowProperty, 0);
                labelTextBlock.SetValue(Grid.RowSpanProperty, 4);
                labelTextBlock.SetValue(Grid.ColumnProperty, 2);
                labelTextBlock.SetValue(Grid.ColumnSpanProperty, 1);
            }
        }

        #endregion
    }
}
