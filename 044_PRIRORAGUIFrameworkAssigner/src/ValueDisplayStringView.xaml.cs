using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PRIRORA.GUIFramework.Assigner
{

	/// <summary>
	/// Interaction logic for ValueDisplayStringView.xaml
	/// </summary>
	public partial class ValueDisplayStringView : ValueDisplayStringViewBase
	{
		public ValueDisplayStringView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Background for the inner text box when disabled with InvisibleBorderWhenDisabled set;
		/// transparent by default so the surface behind shows through.
		/// </summary>
		public Brush InvisibleBorderDisabledBackgroundBrush
		{
			get { return (Brush)GetValue(InvisibleBorderDisabledBackgroundBrushProperty); }
			set { SetValue(InvisibleBorderDisabledBackgroundBrushProperty, value); }
		}

		// Using a DependencyProperty as the backing store for InvisibleBorderDisabledBackgroundBrush.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty InvisibleBorderDisabledBackgroundBrushProperty =
			DependencyProperty.Register("InvisibleBorderDisabledBackgroundBrush", typeof(Brush), typeof(ValueDisplayStringView), new PropertyMetadata(Brushes.Transparent));
	}
}
