/*
 * A RangeBase that keeps FillHeight proportional to Value's position between Minimum and Maximum,
 * scaled to ActualHeight, and recomputes it on every Value or size change.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PRIRORA.WpfCustomControls
{
	public class RangeBar : RangeBase
	{
		public static readonly DependencyProperty FillHeightProperty = DependencyProperty.Register(nameof(FillHeight), typeof (double), typeof (RangeBar), new PropertyMetadata(0.0));

		public RangeBar() : base() {
			ValueChanged += OnValueChanged;
			SizeChanged += OnSizeChanged;
		}

		private void UpdateFillHeight()
		{
			// Example: ActualHeight 200, Minimum 0, Maximum 50, Value 20 gives 200/50*20 = 80. If
			// Maximum equals Minimum the division is by zero, yielding a NaN or infinite double.
			FillHeight = (ActualHeight / (Maximum - Minimum)) * (Value - Minimum);
		}
		private void OnSizeChanged(object sender, SizeChangedEventArgs e) {
			UpdateFillHeight();
		}
		private void OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			UpdateFillHeight();
		}

		public double FillHeight
		{
			get { return (double) GetValue(FillHeightProperty); }
			set { SetValue(FillHeightProperty, value); }
		}
	}
}
