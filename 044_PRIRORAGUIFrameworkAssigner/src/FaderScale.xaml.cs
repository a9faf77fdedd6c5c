/*
 * Draws a fader scale in OnRender: one label per entry of the comma-separated ScaleLabels string,
 * each with a small dot beside or below it. Without a SelectableRealAssignerControlData data
 * context, the labels are spread evenly. With one, each label is parsed as a number and placed by
 * the view model's ValueToControlPosition, and drawing needs a non-null Law. The control
 * subscribes to LawChanged when it loads or its DataContext changes, and unsubscribes on unload.
 * It redraws when the labels, orientation, law or visibility change.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using PRIRORA.WpfCustomControls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for FaderScale.xaml
    /// </summary>
    public partial class FaderScale : System.Windows.Controls.Control
    {

		/// <summary>
		/// The data context currently subscribed to LawChanged. It is non-null exactly while the
		/// handler is attached, which keeps doHookup from subscribing twice.
		/// </summary>
		private SelectableRealAssignerControlData m_dataContext;

        private const double GapBetweenDigitAndEllipse = 3; //in DIU.

		public FaderScale()
        {
            InitializeComponent();
            // Loaded and Unloaded pair with DataContextChanged, so the LawChanged handler is
            // attached only while the control is loaded and follows a new data context.
            this.DataContextChanged += OnDataContextChanged;
			this.Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
			this.Unloaded += new System.Windows.RoutedEventHandler(OnUnloaded);
        }

        #region Standard dependency properties.

        public static readonly DependencyProperty ScaleLabelsProperty =
            DependencyProperty.Register("ScaleLabels",
                                        typeof(string),
                                        typeof(FaderScale),
                                        new PropertyMetadata(string.Empty, OnScaleLabelsPropertyChanged));

        /// <summary>
        /// Label positions depend on the law, so a law change forces a redraw.
        /// </summary>
        private void OnLawChanged(object sender, EventArgs eventArgs)
        {
			this.InvalidateVisual();
        }

		/// <summary>
		/// Subscribes only when DataContext is the expected view model and nothing is hooked yet. A
		/// Loaded that follows a DataContextChanged therefore does nothing.
		/// </summary>
		private void doHookup()
		{
			var dataContext = DataContext as SelectableRealAssignerControlData;
			if ((dataContext != null) && (m_dataContext == null))
			{
				dataContext.RealValueViewModel.Value.LawChanged += OnLawChanged;
				m_dataContext = dataContext;
				this.InvalidateVisual();
			}

		}

		/// <summary>
		/// Does nothing when no data context is hooked.
		/// </summary>
		private void doUnhook()
		{
			if (m_dataContext != null)
			{
				m_dataContext.RealValueViewModel.Value.LawChanged -= OnLawChanged;
				m_dataContext = null;
			}

		}

		/// <summary>
		/// Unhooks first so the old data context's event is released. Without this, the null check
		/// in doHookup would block attaching to the new context.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			doUnhook();
			doHookup();  
        }

		private void OnLoaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
		{
			doHookup();
		}
		
		private void OnUnloaded(object sender, System.Windows.RoutedEventArgs routedEventArgs)
		{
			doUnhook();
		}

        /// <summary>
        /// Labels exist only in OnRender, so a change only invalidates the visual.
        /// </summary>
        private static void OnScaleLabelsPropertyChanged(DependencyObject source,
                                                         DependencyPropertyChangedEventArgs e)
        {
            ((FaderScale)source).InvalidateVisual();
        }

        public string ScaleLabels
        {
            get { return (string)GetValue(ScaleLabelsProperty); }
            set { SetValue(ScaleLabelsProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                                        typeof(Orientation),
                                        typeof(FaderScale), new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged));

        private static void OnOrientationPropertyChanged(DependencyObject source,
                                                         DependencyPropertyChangedEventArgs e)
        {
            ((FaderScale)source).InvalidateVisual();
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion


        protected override void OnRender(DrawingContext drawingContext)
        {
			var realValueViewModel = m_dataContext;
            base.OnRender(drawingContext);
            // Labels are split on commas without trimming, so " 0" is not treated as the zero
            // label.
            string[] stringOfScaleLabels = ScaleLabels.Split(',');
            int minNumber = stringOfScaleLabels.Length;
            // Fewer than two labels would make the even spacing divide by zero. A hidden control
            // skips drawing and redraws when it becomes visible.
            if ((minNumber < 2)
                || (!IsVisible)
                )
            {
                return;
            }
			// With a view model but no law, positions cannot be computed, so nothing is drawn.
			if (realValueViewModel != null)
			{
				if (realValueViewModel.RealValueViewModel.Value.Law == null)
					return;
            } // realValueViewModel==null is allowed
            double midPoint = this.ActualWidth / 2;
            // Even spacing: n labels fill n − 1 gaps. For example, 5 labels on 200 pixels are 50
            // apart, with the first at 0 and the last at the far edge.
            double deltaBetweenScale = this.ActualHeight/(minNumber - 1);
            double offset = FontSize/2;
            double yPositionForTicks = 2;

            //If orientation is horizontal, the midpoint and spacing are changed.
            if (Orientation == Orientation.Horizontal)
            {
                midPoint = this.ActualHeight/2;
                deltaBetweenScale = this.ActualWidth/(minNumber - 1);
            }

            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;

            for (int loopCounter = 0; loopCounter < minNumber; loopCounter++)
            {
                string labelValueText = stringOfScaleLabels[loopCounter];
                FormattedText formattedText;
                // A "-∞" label is shown larger and bold, without minus signs at its ends, and is
                // positioned as the value -10000.
                if (stringOfScaleLabels[loopCounter].Contains("-∞"))//For -infinity
                {
                    //Draw the string with infinity symbol
                    formattedText = new FormattedText(
                        stringOfScaleLabels[loopCounter].Trim('-'), CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 4,
                        Foreground, pixelsPerDip);
                    //The string to draw the ellipse.
                    labelValueText = (-10000).ToString();
                }
                else if (stringOfScaleLabels[loopCounter] == "0")
                {
                    //If the text is an '0', should draw a bigger font
                    formattedText = new FormattedText(
                        stringOfScaleLabels[loopCounter], CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretch), FontSize + 2,
                        Foreground, pixelsPerDip);
                }
                else
                {
                    // Trim('-') drops minus signs at either end, so "-12" is shown as "12" while
                    // its position still uses -12.
                    formattedText = new FormattedText(
                        stringOfScaleLabels[loopCounter].Trim('-'), CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretch), FontSize,
                        Foreground, pixelsPerDip);
                }
                //Get these offset again as the size of the graphics is changed.
                offset = formattedText.Height/2;
                // Vertical labels are right-aligned to end at midPoint and centered on their tick
                // by half the text height. A dot 5 DIU across sits GapBetweenDigitAndEllipse to
                // their right.
                if (Orientation == Orientation.Vertical)//Vertically draw text from high to low
                {
                    formattedText.TextAlignment = TextAlignment.Right;
					// realValueViewModel is fixed for the whole loop, so in this branch
					// deltaBetweenScale stays the even spacing. The other branch reuses it for the
					// parsed value and then the pixel position.
					if (realValueViewModel == null)
					{
						drawingContext.DrawText(formattedText, new System.Windows.Point(midPoint, loopCounter*deltaBetweenScale - offset));
						drawingContext.DrawEllipse(Foreground, null,
													new System.Windows.Point(midPoint + 5/2.0 + GapBetweenDigitAndEllipse, loopCounter*deltaBetweenScale),
													5/2.0, 5/2.0);
                    }
                    else if (Double.TryParse(labelValueText, out deltaBetweenScale))
                    {
                        //Get the value's Y position.
                        deltaBetweenScale = this.ActualHeight - ((realValueViewModel.RealValueViewModel.Value.ValueToControlPosition(deltaBetweenScale))*this.ActualHeight/10);
                        // The control position is scaled by height / 10 and flipped so larger
                        // positions sit higher. For example, height 200 and position 7.5 give y =
                        // 200 − 150 = 50. Labels that do not parse are skipped.
                        drawingContext.DrawText(formattedText, new System.Windows.Point(midPoint, deltaBetweenScale - offset));
                        drawingContext.DrawEllipse(Foreground, null,
                                                    new System.Windows.Point(midPoint + 5/2.0 + GapBetweenDigitAndEllipse, deltaBetweenScale),
                                                    5/2.0, 5/2.0);
                    }

                }
                else//Horizontally draw text from left to right
                {
                    // Horizontal labels are centered on their tick X, with the dot below the text
                    // at yPositionForTicks + FontSize + radius + gap.
                    formattedText.TextAlignment = TextAlignment.Center;
					if (realValueViewModel == null)
					{
						// The larger bold "0" starts at the top edge instead of at
						// yPositionForTicks.
						if (stringOfScaleLabels[loopCounter] == "0")
                        {
							drawingContext.DrawText(formattedText, new System.Windows.Point(loopCounter * deltaBetweenScale, 0));
							drawingContext.DrawEllipse(Foreground, null,
														new System.Windows.Point(loopCounter * deltaBetweenScale, yPositionForTicks + FontSize + 5/2.0 + GapBetweenDigitAndEllipse),
														5/2.0, 5/2.0);
                        }
                        else
                        {
							drawingContext.DrawText(formattedText, new System.Windows.Point(loopCounter * deltaBetweenScale, yPositionForTicks));
							drawingContext.DrawEllipse(Foreground, null,
														new System.Windows.Point(loopCounter * deltaBetweenScale, yPositionForTicks + FontSize + 5/2.0 + GapBetweenDigitAndEllipse),
														5/2.0, 5/2.0);
                        }
                    }
					else if (Double.TryParse(labelValueText, out deltaBetweenScale))
					{
						//Get the value's X position.
						deltaBetweenScale = (realValueViewModel.RealValueViewModel.Value.ValueToControlPosition(deltaBetweenScale))*this.ActualWidth/10;

						// X is position × width / 10, so width 300 and position 4 give x = 120;
						// the dot uses the same X.
						if (stringOfScaleLabels[loopCounter] == "0")
						{
							drawingContext.DrawText(formattedText, new System.Windows.Point(deltaBetweenScale, 0));
						}
						else
						{
							drawingContext.DrawText(formattedText, new System.Windows.Point(deltaBetweenScale, yPositionForTicks));
						}

						drawingContext.DrawEllipse(Foreground, null,
													new System.Windows.Point(deltaBetweenScale, yPositionForTicks + FontSize + 5/2.0 + GapBetweenDigitAndEllipse),
													5/2.0, 5/2.0);
						}
				}

            }
        }

        /// <summary>
        /// OnRender returns early while hidden, so the scale is redrawn when it becomes visible.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                InvalidateVisual();
            }
        }
		}
	}
