/*
 * Draws a fader scale by hand in OnRender: each entry of the comma-separated ScaleLabels string
 * gets a text label and a dot, placed along the height for a vertical fader or along the width for
 * a horizontal one. Labels are spaced evenly unless the first DataContext is a
 * SelectableRealAssignerControlData. In that case each numeric label is placed with that data's
 * ValueToControlPosition mapping. Changes to labels, orientation, size or visibility call
 * InvalidateVisual so that OnRender runs again with the current ActualWidth and ActualHeight.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class FaderScaleNew : Control
    {
        /// <summary>
        /// Set at most once, from the first DataContext. While it is null, OnRender spaces the
        /// labels evenly instead of mapping their values.
        /// </summary>
        SelectableRealAssignerControlData captionList;

        public FaderScaleNew()
        {
            this.InitializeComponent();

            this.DataContextChanged += DataContextSet;
        }

        public static readonly DependencyProperty ScaleLabelsProperty = DependencyProperty.Register("ScaleLabels", typeof (string), typeof (FaderScaleNew), new PropertyMetadata(string.Empty, OnScaleLabelsPropertyChanged));

        private void DataContextSet(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the first DataContext is not the expected type, captionList stays null for the
            // life of the control, because the handler has already been removed.
            this.DataContextChanged -= DataContextSet; // Only need to try this once.

            SelectableRealAssignerControlData data = this.DataContext as SelectableRealAssignerControlData;

            if (data != null)
            {
                captionList = data;
            }
        }

        private static void OnScaleLabelsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Any label change forces a full redraw, because every label position depends on the
            // label count.
            var fader = (FaderScaleNew) source;
            fader.InvalidateVisual();
        }

        #region Public Properties

        public string ScaleLabels
        {
            get { return (string)GetValue(ScaleLabelsProperty); }
            set { SetValue(ScaleLabelsProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(FaderScaleNew), new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged));

        private static void OnOrientationPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var fader = (FaderScaleNew)source;
            fader.InvalidateVisual();
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The default empty string splits into one entry, so nothing is drawn until at least
            // two labels are supplied.
            string[] labels = ScaleLabels.Split(',');
            int numLabels = labels.Length;

            if (numLabels < 2 || !IsVisible) return; // Need at least two labels

            // Cross-axis anchor, the centre of the control. For example, a vertical scale 200 high
            // with 5 labels gets an interval of 50, so ticks fall at 0, 50, 100, 150 and 200.
            double placement = ActualWidth / 2;

            double positionInterval = ActualHeight / (numLabels - 1);

            double verticalInsert = FontSize / 2;
            double bottomMargin = 2;

            if (Orientation == Orientation.Horizontal)
            {
                placement = ActualHeight / 2;
                positionInterval = ActualWidth / (numLabels - 1);
            }

            //logic for Horizontal and verticle piano faders
            //this logic will mean the faders can be resized 
            //verticle faders have 1 as bottom and 0 as top 
            //horizontal faders have 0 as left and 1 as right

            for (int i = 0; i < numLabels; i++)
            {
                var labelText = labels[i];
                FormattedText formattedText;

                // The infinity label is shown without its minus sign in a larger bold font. For
                // positioning it is treated as -85, so TryParse can place it.
                if (labels[i].Contains("-∞"))
                {
                    formattedText = new FormattedText(labels[i].Trim('-'), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                     new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 4, Foreground);
                    labelText = (-85).ToString();
                }
                else if (labels[i] == "0")
                {
                    formattedText = new FormattedText(labels[i], System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                     new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 2, Foreground);
                }
                else
                {
                    // Trim('-') strips leading minus signs, so negative values are displayed
                    // without a sign even though they are positioned by their signed value.
                    formattedText = new FormattedText(labels[i].Trim('-'), System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                     new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretch), FontSize, Foreground);
                }
                // Half the measured text height, used to centre each label on its tick.
                verticalInsert = formattedText.Height / 2;
                if (Orientation == Orientation.Vertical && numLabels > 1)
                {
                    // With right alignment, the text ends at the horizontal centre, leaving the
                    // right half for the dots.
                    formattedText.TextAlignment = TextAlignment.Right;
                    if (captionList == null)
                    {
                        // In the even-spacing case the first label sits at the top and the last at
                        // the bottom.
                        drawingContext.DrawText(formattedText, new Point(placement, ((i * positionInterval) - verticalInsert)));
                        //draw dots where each label is
                        drawingContext.DrawEllipse(Foreground, null, new Point(ActualWidth - 2.5d, i * positionInterval), 2.5, 2.5);
                    }
                    else
                    {
                        double position;
                        // Labels that do not parse as numbers are skipped entirely in the mapped
                        // case, with no text and no dot.
                        if (double.TryParse(labelText, out position))
                        {
                            // The control position is scaled so that 10 is the top edge and 0 is
                            // the bottom. For example, with a height of 200 a control position of
                            // 5 gives 200 - 5 * 200 / 10 = 100.
                            position = this.ActualHeight - (captionList.RealValueViewModel.Value.ValueToControlPosition(position)) * this.ActualHeight / 10;
                            drawingContext.DrawText(formattedText, new Point(placement, position - verticalInsert));
                            //draw dots where each label is
                            drawingContext.DrawEllipse(Foreground, null, new Point(ActualWidth - 2.5d, position), 2.5, 2.5);
                        }
                    }
                }
                else
                {
                    // Centre alignment puts each label's midpoint on its tick's x position.
                    formattedText.TextAlignment = TextAlignment.Center;
                    if (captionList == null)
                    {
                        if (labels[i] == "0")
                        {
                            // The "0" label is drawn larger than the others, so it starts at the
                            // very top instead of the 2-pixel margin.
                            drawingContext.DrawText(formattedText, new Point(i * positionInterval, 0d));
                        }
                        else
                        {
                            drawingContext.DrawText(formattedText, new Point(i * positionInterval, bottomMargin));
                        }
                        //draw dots where each label is
                        drawingContext.DrawEllipse(Foreground, null, new Point(i * positionInterval, this.ActualHeight - 2.5d), 2.5, 2.5);
                    }
                    else
                    {
                        double position;
                        if (double.TryParse(labelText, out position))
                        {
                            // Horizontal mapping is not inverted: a control position of 0 is the
                            // left edge and 10 is the right edge of ActualWidth.
                            position = (captionList.RealValueViewModel.Value.ValueToControlPosition(position)) * this.ActualWidth / 10;
                            if (labels[i] == "0")
                            {
                                drawingContext.DrawText(formattedText, new Point(position, 0d));
                            }
                            else
                            {
                                drawingContext.DrawText(formattedText, new Point(position, bottomMargin));
                            }
                            //draw dots where each label is
                            drawingContext.DrawEllipse(Foreground, null, new Point(position, this.ActualHeight - 2.5d), 2.5, 2.5);
                        }
                    }
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Redraws only when visible; OnRender also returns early while the control is hidden.
            if (this.IsVisible) InvalidateVisual();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Label positions are proportional to the actual size, so a resize must trigger a
            // redraw.
            if (this.IsVisible) InvalidateVisual();
        }
    }
}
