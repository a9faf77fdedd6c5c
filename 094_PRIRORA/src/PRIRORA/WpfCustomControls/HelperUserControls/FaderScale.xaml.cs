namespace PRIRORA.WpfCustomControls.HelperUserControls
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Effects;

	using GUIUtils;

	using TalbeVik.Laws;

	/// <summary>
	/// Control to show dB scale
	/// </summary>
	public partial class FaderScale : Control
	{
		#region Private Fields

		/// <summary>
		/// the associated Fader
		/// </summary>
		private IFaderControl associatedFader;

		/// <summary>
		/// The Law, which is going to used to control the visual spacings
		/// </summary>
		private ILaw associatedLaw;

		#endregion Private Fields


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FaderScale"/> class.
		/// </summary>
		public FaderScale()
		{
			this.InitializeComponent();
		}

		#endregion // Constructor

		#region Properties and Dependency Properties

		/// <summary>
		/// Gets or sets the associated Fader.
		/// </summary>
		/// <value>
		/// The associated Fader.
		/// </value>
		public IFaderControl AssociatedFader
		{
			get
			{
				return associatedFader;
			}

			set
			{
				// remove Event Handler from old Fader and add a new Event Handler to the new fader
				if (associatedFader != value)
				{
					if (associatedFader != null)
					{
						associatedFader.ControlLawChanged -= this.AssociatedFaderOnControlLawChanged;
					}

					associatedFader = value;
					associatedLaw = null;

					if (associatedFader != null)
					{
						associatedFader.ControlLawChanged += this.AssociatedFaderOnControlLawChanged;
						this.AssociatedFaderOnControlLawChanged(this, EventArgs.Empty);
					}

					this.InvalidateVisual();
				}
			}
		}

		private void AssociatedFaderOnControlLawChanged(object sender, EventArgs eventArgs)
		{
			// GetControlLaw can return null; the previous law is then kept, so the scale does not
			// go blank while a fader has no law.
			ILaw newControlLaw = associatedFader.GetControlLaw();
			if (newControlLaw == null)
			{
				return;
			}

			// only update if control law is a new law.
			if ((associatedLaw == null) || associatedLaw.GetType() != newControlLaw.GetType())
			{
				associatedLaw = newControlLaw;
				this.InvalidateVisual();
			}
		}

		/// <summary>
		/// identifies the ScaleLabelsProperty dependency property
		/// </summary>
		public static readonly DependencyProperty ScaleLabelsProperty =
			DependencyProperty.Register(
				"ScaleLabels", typeof(string), typeof(FaderScale), new PropertyMetadata(string.Empty, OnScaleLabelsPropertyChanged)
			);

		/// <summary>
		/// identifies the OrientationProperty dependency property
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
			DependencyProperty.Register(
				"Orientation", typeof(Orientation), typeof(FaderScale), new PropertyMetadata(Orientation.Vertical, OnOrientationPropertyChanged)
			);

		#region Label Properties

		/// <summary>
		/// Handles changes to the ScaleLabels property.
		/// </summary>
		/// <param name="source">The source of the PropertyChanged event.</param>
		/// <param name="e">
		/// <see cref="DependencyPropertyChangedEventArgs"/> which 
		/// contains information about the ScaleLabels property which 
		/// changed, and its old and new values.
		/// </param>
		private static void OnScaleLabelsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			FaderScale faderScale = (FaderScale) source;
			faderScale.InvalidateVisual();
		}

		/// <summary>
		/// Gets or sets the labels to show. Labels must be separated by ',' (comma).
		/// </summary>
		/// <value>
		/// The labels.
		/// </value>
		public string ScaleLabels
		{
			get
			{
				return (string)GetValue(ScaleLabelsProperty);
			}
			set
			{
				SetValue(ScaleLabelsProperty, value);
			} 
		}

		#endregion

		#region Orientation Property

		/// <summary>
		/// Handles changes to the Orientation property.
		/// </summary>
		/// <param name="source">The source of the PropertyChanged event.</param>
		/// <param name="e">
		/// <see cref="DependencyPropertyChangedEventArgs"/> which 
		/// contains information about the Orientation property which 
		/// changed, and its old and new values.
		/// </param>
		private static void OnOrientationPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			FaderScale faderScale = (FaderScale) source;
			faderScale.InvalidateVisual();
		}

		/// <summary>
		/// Gets or sets the orientation of the Fader scale (Horizontal or Vertical)
		/// </summary>
		/// <value>
		/// The orientation.
		/// </value>
		public Orientation Orientation
		{
			get
			{
				return (Orientation)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		#endregion // Orientation 

		#endregion // Properties


		#region Methods

		#region Rendering

		/// <summary>
		/// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
		/// The rendering instructions for this element are not used directly when this method is invoked, and are instead
		/// preserved for later asynchronous use by layout and drawing.
		/// </summary>
		/// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the
		/// layout system.
		/// </param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// Labels are taken in order, separated by commas; fewer than two labels would make the
			// even spacing divide by zero, so nothing is drawn.
			string[] labelStrings = this.ScaleLabels.Split(',');
			int labelCount = labelStrings.Length;
			if (labelCount < 2)
			{
				return;
			}

			// With a fader attached, positions come from its law; until the fader has reported a
			// law, nothing is drawn instead of falling back to even spacing.
			bool renderAssociatedLaw = (this.AssociatedFader != null);
			if (this.AssociatedFader != null && this.associatedLaw == null)
			{
				return;
			}

			double fixedPos = this.ActualWidth / 2.0;
			// Evenly spaced by default: with five labels on a 200 px high scale, labels sit 50 px
			// apart at 0, 50, 100, 150 and 200.
			double dynPos = this.ActualHeight / (labelCount - 1);
			double staticOffset = 2.0;

			if (this.Orientation == Orientation.Horizontal)
			{
				fixedPos = this.ActualHeight / 2.0;
				dynPos = this.ActualWidth / (labelCount - 1);
			}

			for (int i = 0; i < labelCount; i++)
			{
				string labelValueString = labelStrings[i];
				FormattedText ft;

				// Any label containing "-∞" is drawn bold, 4 points larger and with its leading
				// minus trimmed, and is positioned as -85 dB by the law.
				if (labelStrings[i].Contains("-∞"))
				{
					ft = new FormattedText(
							labelStrings[i].Trim('-'), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
							new Typeface(this.FontFamily, FontStyles.Normal, FontWeights.Bold, this.FontStretch),
							this.FontSize + 4,
							this.Foreground);
					labelValueString = (-85).ToString();
				}
				else
				{
					// Only the exact string "0" gets the bold, 2 point larger style; " 0" with a
					// space falls to the normal style.
					if (labelStrings[i] == "0")
					{
						ft = new FormattedText(
								labelStrings[i], CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
								new Typeface(this.FontFamily, FontStyles.Normal, FontWeights.Bold, this.FontStretch),
								this.FontSize + 2,
								this.Foreground);
					}
					else
					{
						// Leading minus signs are trimmed from the text shown, while the untrimmed
						// string is still what gets parsed for the position.
						ft = new FormattedText(
								labelStrings[i].Trim('-'), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
								new Typeface(this.FontFamily, FontStyles.Normal, FontWeights.Normal, this.FontStretch),
								this.FontSize,
								this.Foreground);
					}
				}

				if (this.Orientation == Orientation.Vertical)
				{
					double textOffset = ft.Height / 2;
					ft.TextAlignment = TextAlignment.Right;

					if (!renderAssociatedLaw)
					{
						drawingContext.DrawText(ft, new Point(fixedPos, (i * dynPos) - (textOffset)));
						drawingContext.DrawEllipse(this.Foreground, null, new Point(this.ActualWidth - 2.5, i * dynPos), 2.5, 2.5);
					}
					else
					{
						// dynPos is reused here as the parsed dB value; a label that does not
						// parse is skipped, so it gets neither text nor dot.
						if (!double.TryParse(labelValueString, out dynPos))
						{
							continue;
						}

						// FunctionToControl output is scaled by height / 10, so a control value of
						// 0 lands at the bottom and 10 at the top; with a 300 px height, 7 gives y
						// = 90.
						dynPos = this.ActualHeight - (this.associatedLaw.FunctionToControl(dynPos) * this.ActualHeight / 10);
						drawingContext.DrawText(ft, new Point(fixedPos, dynPos - (textOffset)));
						drawingContext.DrawEllipse(this.Foreground, null, new Point(this.ActualWidth - 2.5, dynPos), 2.5, 2.5);
					}
				}
				else
				{
					ft.TextAlignment = TextAlignment.Center;

					if (!renderAssociatedLaw)
					{
						if (labelStrings[i] == "0")
						{
							// The "0" label sits at the top edge without the 2 px offset the other
							// labels get, likely because its larger font needs the room.
							drawingContext.DrawText(ft, new Point(i * dynPos, 0));
						}
						else
						{
							drawingContext.DrawText(ft, new Point(i * dynPos, staticOffset));
						}

						drawingContext.DrawEllipse(this.Foreground, null, new Point(i * dynPos, this.ActualHeight - 2.5), 2.5, 2.5);
					}
					else
					{
						if (!double.TryParse(labelValueString, out dynPos))
						{
							continue;
						}

						// Horizontally the law runs from the left edge: a control value of 7 on a
						// 300 px width gives x = 210.
						dynPos = this.associatedLaw.FunctionToControl(dynPos) * this.ActualWidth / 10;
						if (labelStrings[i] == "0")
						{
							drawingContext.DrawText(ft, new Point(dynPos, 0));
						}
						else
						{
							drawingContext.DrawText(ft, new Point(dynPos, staticOffset));
						}

						drawingContext.DrawEllipse(this.Foreground, null, new Point(dynPos, this.ActualHeight - 2.5), 2.5, 2.5);
					}
				}
			}
		}

		#endregion // Rendering

		#region Event Handling

		/// <summary>
		/// Handles the SizeChanged event of the UserControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Redraws are only requested while visible; a hidden scale is redrawn anyway when it
			// is shown and laid out again.
			if (this.IsVisible)
			{
				this.InvalidateVisual();
			}
		}

		#endregion // Event Handling

		#endregion
	}
}
