/*
 * Code-behind for a layered circular graph background whose named XAML parts, an inner ellipse, a
 * centre ellipse and four line rectangles, are inset by margins derived from TrackWidth and
 * OutlineWidth. UpdateMargins recomputes all of those margins. It runs after InitializeComponent
 * in the constructor, whenever either width changes, and from OnSizeChanged, because the centre
 * ellipse inset depends on ActualHeight. The brush and line-width properties carry values with
 * defaults and trigger no recomputation here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
	public partial class ThetaPanGraphBackground
	{
		public ThetaPanGraphBackground()
		{
			// UpdateMargins needs the named elements, which exist only after InitializeComponent;
			// ActualHeight is still 0 at this point, so the extra centre inset is 0 until the
			// first size change.
			InitializeComponent();

			UpdateMargins();
		}

		#region Dependency properties

		public static readonly DependencyProperty TrackWidthProperty =
			DependencyProperty.Register("TrackWidth",
				typeof(double),
				typeof(ThetaPanGraphBackground),
				new PropertyMetadata(23.0, (d, e) => ((ThetaPanGraphBackground)d).UpdateMargins()));

		public double TrackWidth
		{
			get => (double)GetValue(TrackWidthProperty);
			set => SetValue(TrackWidthProperty, value);
		}

		public static readonly DependencyProperty TrackBrushProperty =
			DependencyProperty.Register("TrackBrush",
				typeof(Brush),
				typeof(ThetaPanGraphBackground),
				new PropertyMetadata(Brushes.Black));

		public Brush TrackBrush
		{
			get => (Brush)GetValue(TrackBrushProperty);
			set => SetValue(TrackBrushProperty, value);
		}

		public static readonly DependencyProperty InnerBrushProperty =
			DependencyProperty.Register("InnerBrush",
				typeof(Brush),
				typeof(ThetaPanGraphBackground),
				new PropertyMetadata(Brushes.Gray));

		public Brush InnerBrush
		{
			get => (Brush)GetValue(InnerBrushProperty);
			set => SetValue(InnerBrushProperty, value);
		}

		public static readonly DependencyProperty LineBrushProperty =
			DependencyProperty.Register("LineBrush",
				typeof(Brush),
				typeof(ThetaPanGraphBackground),
				new PropertyMetadata(Brushes.Black));

		public Brush LineBrush
		{
			get => (Brush)GetValue(LineBrushProperty);
			set => SetValue(LineBrushProperty, value);
		}

		public static readonly DependencyProperty OutlineWidthProperty =
			DependencyProperty.Register("OutlineWidth",
				typeof(double),
				typeof(ThetaPanGraphBackground),
				new PropertyMetadata(0.0, (d, e) => ((ThetaPanGraphBackground)d).UpdateMargins()));

		public double OutlineWidth
		{
			get => (double)GetValue(OutlineWidthProperty);
			set => SetValue(OutlineWidthProperty, value);
		}

		public static readonly DependencyProperty SourcePositionLineWidthProperty =
		DependencyProperty.Register("SourcePositionLineWidth",
			typeof(double),
			typeof(ThetaPanGraphBackground),
			new PropertyMetadata(2.0));

		public double SourcePositionLineWidth
		{
			get => (double)GetValue(SourcePositionLineWidthProperty);
			set => SetValue(SourcePositionLineWidthProperty, value);
		}

		#endregion


		#region Event Handlers
		
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateMargins();
		}

		#endregion

		private void UpdateMargins()
		{
			InnerEllipse.Margin = new Thickness(OutlineWidth + TrackWidth);
			// The lines are inset by one more outline width than the inner ellipse, e.g. outline 2
			// and track 23 give 27 against 25.
			var singleMargin = new Thickness(2 * OutlineWidth + TrackWidth);
			var rectangles = new [] { FirstLine, SecondLine, ThirdLine, FourthLine };
			foreach (var rectangle in rectangles)
			{
				rectangle.Margin = singleMargin;
			}

			var marginSize = OutlineWidth + TrackWidth;
			var sizeAsFraction = 0.08 * ActualHeight;
			// Caps the extra centre inset at 8% of ActualHeight, rounded down; with the defaults
			// (outline 0, track 23), a height of 200 caps it at 16 for a centre margin of 39,
			// while a height of 400 keeps 23 for a margin of 46.
			if (marginSize > sizeAsFraction)
			{
				marginSize = Math.Floor(sizeAsFraction);
			}
			CentreEllipse.Margin = new Thickness(OutlineWidth + TrackWidth + marginSize);
		}
	}
}
