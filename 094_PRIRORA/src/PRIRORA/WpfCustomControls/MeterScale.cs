/*
 * Draws the text labels of a level-meter scale, spaced evenly down the control's height or from
 * right to left across its width. Each render, GetScale chooses a label array from the control's
 * Type. For types that have a small and a large array, the choice depends on how many labels fit
 * at the current font size. OnRender then publishes the chosen array through Labels and the
 * large/small choice through LargeScale, and draws the labels with FormattedText. Type and
 * TextAlignment changes invalidate the visual, so the next render repeats the whole selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    public class MeterScale : Control
    {
        #region scale values
        /// <summary>
        /// Most meter types have a small and a large label array. GetScale uses the large one when
        /// all its entries fit in the available height. Some pairs hold identical entries, so for
        /// those types only LargeScale changes, not the text drawn.
        /// </summary>
        static readonly string[] s_smallScaleLabels = { "0", "-3", "-6", "-12", "-18", "-24", "-36", "-42" };
        static readonly string[] s_largeScaleLabels = { "0", "-1", "-2", "-3", "-6", "-9", "-12", "-15", "-18", "-20", "-24", "-30", "-36", "-42" };

        static readonly string[] s_smallCompressorScaleLabels = { "0", "3", "6", "12", "18", "24" };
        static readonly string[] s_largeCompressorScaleLabels = { "0", "3", "6", "12", "18", "24" };

        static readonly string[] s_smallAttenuatorScaleLabels = { "0", "-3", "-6", "-12", "-18", "-24" };
        static readonly string[] s_largeAttenuatorScaleLabels = { "0", "-3", "-6", "-12", "-18", "-24" };

        static readonly string[] s_smallBidirectionalScaleLabels = { "24", "18", "12", "6", "3", "0", "-3", "-6", "-12", "-18", "-24" };
        static readonly string[] s_largeBidirectionalScaleLabels = { "24", "18", "12", "6", "3", "0", "-3", "-6", "-12", "-18", "-24" };

        static readonly string[] s_smallOverloadScaleLabels = { "6", "3", "" };
        static readonly string[] s_largeOverloadScaleLabels = { "6", "3", "" };

        static readonly string[] s_splScaleLabels = { "140", "120", "100", "80", "60", "40", "20" };
        static readonly string[] s_splFsScaleLabels = { "0", "-20", "-40", "-60", "-80", "-100", "-120" };

        static readonly string[] s_autoGainScaleLabels = { "0", "-3", "-6", "-12", "-18", "-24", "-36", "-42" };

        static readonly string[] s_phaseScopeSignalScaleLabels = { "0", "-1", "-2", "-3", "-6", "-9", "-12", "-15", "-18", "-20", "-24", "-30", "-36", "-42", "-60" };

        static readonly string[] s_smallBroadcastScaleLabels = { "0", "-3", "-6", "-12", "-18", "-30", "-40", "-50", "-60" };

        static readonly string[] s_pathAutoMixScaleLabels = { "0", "-3", "-6", "-12", "-18" };

        /// <summary>
        /// DAW labels are kept as numbers so they can be exposed through DawScaleLabelValues. The
        /// strings are derived from them once at type initialisation, so -14 becomes "-14".
        /// </summary>
        static readonly double[] s_dawScaleLabelValues = { 0, -2, -4, -6, -8, -10, -14, -20, -30, -40, -50, -60 };
        static readonly string[] s_dawScaleLabels = s_dawScaleLabelValues.Select(labelValue => { return System.Convert.ToInt32(labelValue).ToString(); }).ToArray();
        #endregion

        /// <summary>
        /// Read-only property; only this class can write it through the key. It starts true and is
        /// rewritten on every render. It stays true for types that have a single label array.
        /// </summary>
        internal static readonly DependencyPropertyKey LargeScalePropertyKey =
             DependencyProperty.RegisterReadOnly(
                "LargeScale",
                typeof(bool),
                typeof(MeterScale),
                new PropertyMetadata(true));

        public static readonly DependencyProperty LargeScaleProperty = LargeScalePropertyKey.DependencyProperty;

        public bool LargeScale
        {
            get { return (bool)this.GetValue(MeterScale.LargeScaleProperty); }
            private set { this.SetValue(LargeScalePropertyKey, value); }
        }

        /// <summary>
        /// Selects which label array GetScale uses.
        /// </summary>
        public enum ScaleType { Default, Compressor, Attenuator, Bidirectional, Overload, Spl, SplFs, AutoGain, PhaseScope, Broadcast, PathAutoMix, Daw }

        /// <summary>
        /// The change callback invalidates the visual, so OnRender runs again and picks the new
        /// labels.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(
                "Type",
                typeof(ScaleType),
                typeof(MeterScale),
                new PropertyMetadata(ScaleType.Default, OnTypeChanged));

        public ScaleType Type
        {
            get { return (ScaleType)this.GetValue(TypeProperty); }
            set { this.SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Holds the array last chosen by OnRender, so bindings can read the labels actually drawn.
        /// The public setter writes through the read-only key.
        /// </summary>
        internal static readonly DependencyPropertyKey LabelsPropertyKey =
             DependencyProperty.RegisterReadOnly(
                "Labels",
                typeof(string[]),
                typeof(MeterScale),
                new PropertyMetadata((string[])null));

        public static readonly DependencyProperty LabelsProperty = LabelsPropertyKey.DependencyProperty;

        public string[] Labels
        {
            get { return (string[])this.GetValue(MeterScale.LabelsProperty); }
            set { this.SetValue(LabelsPropertyKey, value); }
        }

        /// <summary>
        /// Returns the numeric DAW label values in drawing order, from top to bottom or right to
        /// left, matching the strings shown for ScaleType.Daw.
        /// </summary>
        public static IReadOnlyList<double> DawScaleLabelValues
        {
            get
            {
                return s_dawScaleLabelValues;
            }
        }
        /// <summary>
        /// Sets the alignment of each label. For vertical scales it also decides the x anchor, as
        /// shown in OnRender.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
         DependencyProperty.Register(
            "TextAlignment",
            typeof(TextAlignment),
            typeof(MeterScale),
            new PropertyMetadata(TextAlignment.Right, OnTextAlignmentChanged));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)this.GetValue(MeterScale.TextAlignmentProperty); }
            set { this.SetValue(MeterScale.TextAlignmentProperty, value); }
        }

        /// <summary>
        /// Registered under the name "ScaleOrientation", which is the name bindings and styles must
        /// use.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
               "ScaleOrientation",
               typeof(System.Windows.Controls.Orientation),
               typeof(MeterScale), new PropertyMetadata(System.Windows.Controls.Orientation.Vertical));

        public System.Windows.Controls.Orientation ScaleOrientation
        {
            get { return (System.Windows.Controls.Orientation)this.GetValue(MeterScale.OrientationProperty); }
            set { this.SetValue(MeterScale.OrientationProperty, value); }
        }

        /// <summary>
        /// Chooses the array from the Type property. For paired types, isLarge becomes true only
        /// when the large array's length is at most maxItems. For example, Default with maxItems 11
        /// compares 14 &lt;= 11, so it uses the 8-entry small array. Types with one array leave
        /// isLarge as the caller set it.
        /// </summary>
        protected virtual void GetScale(ScaleType scaleType, int maxItems, out string[] scale, ref bool isLarge)
        {
            switch (Type)
            {
                case ScaleType.Attenuator:
                    isLarge = s_largeAttenuatorScaleLabels.Length <= maxItems;
                    scale = isLarge ? s_largeAttenuatorScaleLabels : s_smallAttenuatorScaleLabels;
                    break;

                case ScaleType.Bidirectional:
                    isLarge = s_largeBidirectionalScaleLabels.Length <= maxItems;
                    scale = isLarge ? s_largeBidirectionalScaleLabels : s_smallBidirectionalScaleLabels;
                    break;

                case ScaleType.Overload:
                    isLarge = s_largeOverloadScaleLabels.Length <= maxItems;
                    scale = isLarge ? s_largeOverloadScaleLabels : s_smallOverloadScaleLabels;
                    break;

                case ScaleType.Spl:
                    scale = s_splScaleLabels;
                    break;

                case ScaleType.SplFs:
                    scale = s_splFsScaleLabels;
                    break;

                case ScaleType.AutoGain:
                    scale = s_autoGainScaleLabels;
                    break;

                case ScaleType.PhaseScope:
                    scale = s_phaseScopeSignalScaleLabels;
                    break;

                case ScaleType.Compressor:
                    isLarge = s_largeCompressorScaleLabels.Length <= maxItems;
                    scale = isLarge ? s_largeCompressorScaleLabels : s_smallCompressorScaleLabels;
                    break;
                case ScaleType.Broadcast:
                    scale = s_smallBroadcastScaleLabels;
                    break;

                case ScaleType.PathAutoMix:
                    scale = s_pathAutoMixScaleLabels;
                    break;

                case ScaleType.Daw:
                    scale = s_dawScaleLabels;
                    break;

                case ScaleType.Default:
                default:
                    isLarge = s_largeScaleLabels.Length <= maxItems;
                    scale = isLarge ? s_largeScaleLabels : s_smallScaleLabels;
                    break;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            string[] scaleItems;
            bool isLarge = true;
            // Allows each label two font heights of space, plus one label for the end point. For
            // example, height 200 at font size 10 gives floor(200 / 20) + 1 = 11. Height 260 gives
            // 14, which is enough for the 14-entry Default large scale.
            var maxItems = (int)System.Math.Floor(ActualHeight / (FontSize * 2)) + 1;

            GetScale(Type, maxItems, out scaleItems, ref isLarge);
            LargeScale = isLarge;

            Labels = scaleItems;

            // Starts half a font size above the top edge so the first label sits roughly centred
            // on the top tick.
            var yPos = -FontSize / 2f;
            double xPos;
            // The first and last labels land on opposite edges. For example, 8 labels over height
            // 200 are placed 200 / 7 ≈ 28.6 apart.
            var vertSpacing = ActualHeight / (scaleItems.Length - 1);
            var horizSpacing = ActualWidth / (scaleItems.Length - 1);

            // Horizontal scales draw the first label at the right edge and move left, so the first
            // array entry sits on the right.
            if (ScaleOrientation == System.Windows.Controls.Orientation.Horizontal)
            {
                xPos = ActualWidth;
            }
            else
            {
                xPos = 0;
            }

            // FormattedText needs pixels-per-dip to lay out text correctly on scaled displays.
            double dpi = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            foreach (var label in scaleItems)
            {
                var formattedText = new System.Windows.Media.FormattedText(
                    label,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new System.Windows.Media.Typeface(FontFamily.Source),
                    FontSize,
                    Foreground,
                    dpi)
                { TextAlignment = TextAlignment };

                // Vertical scales anchor each label by alignment: Right uses the right edge and
                // Center uses the middle. Other alignments keep the x position of 0 set above.
                if (ScaleOrientation == System.Windows.Controls.Orientation.Vertical)

                {
                    switch (TextAlignment)
                    {
                        case TextAlignment.Right:
                            xPos = ActualWidth;
                            break;
                        case TextAlignment.Center:
                            xPos = ActualWidth / 2f;
                            break;
                    }
                }

                drawingContext.DrawText(formattedText, new Point(xPos, yPos));

                // Vertical scales step down by vertSpacing. Horizontal scales step left by
                // horizSpacing.
                if (ScaleOrientation == System.Windows.Controls.Orientation.Vertical)

                {
                    yPos += vertSpacing;
                }
                else
                {
                    xPos -= horizSpacing;
                }
            }
        }
        /// <summary>
        /// Schedules a new render so OnRender recomputes Labels and LargeScale for the new type.
        /// </summary>
        private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var meterScale = d as MeterScale;
            meterScale.InvalidateVisual();
        }

        private static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var meterScale = d as MeterScale;

            meterScale.InvalidateVisual();
        }
    }
}
