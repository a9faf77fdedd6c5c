/*
 * Carries a Style for a UsageLevelBar. It defaults to the application's implicit UsageLevelBar
 * style.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
	[StyleTypedProperty(Property = nameof(UsageLevelBarStyle), StyleTargetType = typeof(UsageLevelBar))]
	public class UsageLevelBarView : UserControl
	{
		/// <summary>
		/// The default is resolved once, at type initialization. A style added to application
		/// resources later does not become the default, and a missing one leaves null.
		/// </summary>
		public static readonly DependencyProperty UsageLevelBarStyleProperty =
			DependencyProperty.Register(nameof(UsageLevelBarStyle), typeof(Style), typeof(UsageLevelBarView),
					new UIPropertyMetadata(
						Application.Current.TryFindResource(typeof(UsageLevelBar))));

		public Style UsageLevelBarStyle
		{
			get { return (Style)GetValue(UsageLevelBarStyleProperty); }
			set { SetValue(UsageLevelBarStyleProperty, value); }
		}

		public UsageLevelBarView()
		{
		}
	}
}
