using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Interaction logic for SwitchAndStatusLedButtonView.xaml
	/// </summary>
	public partial class SwitchAndStatusLedButtonView : ButtonView
	{
		/// <summary>
		/// The button's own DataContext is left alone; the switch and the LED are fed through the
		/// two separate properties below.
		/// </summary>
		public SwitchAndStatusLedButtonView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// View model for the switch part of the button; null until bound.
		/// </summary>
		public LedSwitchAssignerControlViewModel ButtonDataContext
		{
			get { return (LedSwitchAssignerControlViewModel)GetValue(ButtonDataContextProperty); }
			set { SetValue(ButtonDataContextProperty, value); }
		}

		// Using a DependencyProperty as the backing store for ButtonDataContext.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ButtonDataContextProperty =
			DependencyProperty.Register("ButtonDataContext", typeof(LedSwitchAssignerControlViewModel), typeof(SwitchAndStatusLedButtonView), new PropertyMetadata(null));



		/// <summary>
		/// Source of the LED state and main colour, kept separate so the LED can follow a different
		/// object than the switch.
		/// </summary>
		public IHasBoolLedStateAndMainColour LedDataContext
		{
			get { return (IHasBoolLedStateAndMainColour)GetValue(LedDataContextProperty); }
			set { SetValue(LedDataContextProperty, value); }
		}

		// Using a DependencyProperty as the backing store for LedDataContext.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty LedDataContextProperty =
			DependencyProperty.Register("LedDataContext", typeof(IHasBoolLedStateAndMainColour), typeof(SwitchAndStatusLedButtonView), new PropertyMetadata(null));

	}
}
