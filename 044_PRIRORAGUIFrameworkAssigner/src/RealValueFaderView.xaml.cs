using System.Windows;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Interaction logic for RealValueFaderView.xaml
	/// </summary>
	public partial class RealValueFaderView : FaderView
	{
		/// <summary>
		/// All fader behaviour comes from FaderView and the XAML.
		/// </summary>
		public RealValueFaderView()
		{
			this.InitializeComponent();
		}
	}
}
