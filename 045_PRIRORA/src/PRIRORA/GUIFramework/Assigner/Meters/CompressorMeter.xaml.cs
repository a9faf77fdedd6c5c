using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Interaction logic for CompressorMeter.xaml
	/// </summary>
	public partial class CompressorMeter : UserControl
	{
		/// <summary>
		/// Only loads the XAML; the view has no logic of its own.
		/// </summary>
		public CompressorMeter()
		{
			InitializeComponent();
		}
	}

}
