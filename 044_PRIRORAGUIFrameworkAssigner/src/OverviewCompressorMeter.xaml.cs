namespace PRIRORA.GUIFramework.Assigner
{
	/// <summary>
	/// Interaction logic for OverviewCompressorMeter.xaml
	/// </summary>
	public partial class OverviewCompressorMeter : AssignerControlView
	{
		#region LifeCycle

		public OverviewCompressorMeter()
		{
			// InitializeComponent loads the XAML layout; the element named "root" exists only
			// after it runs.
			this.InitializeComponent();
		}

		#endregion
	}
}
