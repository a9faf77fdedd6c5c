using System.Collections.ObjectModel;
using System.Windows;
using static PRIRORA.DisplayUtils.MeterFormatConverter;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// A MeterScale view for a Daw Control meter indicating the incoming
	/// Broadcast Daw Control signal level .
	///
	/// A host control is provided to display current state.
	/// </summary>
	public partial class BroadcastDawControlSignalMeter : MeterView
	{
		/// <summary>
		/// Public interface for checking if an Overload Indicator is present.
		/// </summary>
		public static readonly DependencyProperty ShowOverloadProperty = DependencyProperty.Register(
			"ShowOverload",
			typeof (bool),
			typeof (BroadcastDawControlSignalMeter),
			new PropertyMetadata(false));

		/// <summary>
		/// An extendable array of SingleMeterBar structs, holding the values to be displayed on the bar.
		/// </summary>
		public static readonly DependencyProperty SingleMeterBarsCollectionProperty = DependencyProperty.Register(
			"SingleMeterBarsCollection",
			typeof (ObservableCollection<SingleMeterBarInfo>),
			typeof (BroadcastDawControlSignalMeter),
			new PropertyMetadata(null));
		
		public bool ShowOverload
		{
			get { return (bool) GetValue(ShowOverloadProperty); }
			set { SetValue(ShowOverloadProperty, value); }
		}
		
		public ObservableCollection<SingleMeterBarInfo> SingleMeterBarsCollection
		{
			get { return (ObservableCollection<SingleMeterBarInfo>) GetValue(SingleMeterBarsCollectionProperty); }
			set { SetValue(SingleMeterBarsCollectionProperty, value); }
		}

		/// <summary>
		/// Copies SingleMeterBars into a new ObservableCollection, so bindings to
		/// SingleMeterBarsCollection receive a fresh instance. A null list leaves the previous
		/// collection in place.
		/// </summary>
		protected override void OnSingleMeterBarsPropertyChanged()
		{
			base.OnSingleMeterBarsPropertyChanged();
			if (SingleMeterBars != null)
			{
				SingleMeterBarsCollection = new ObservableCollection<SingleMeterBarInfo>(SingleMeterBars);
			}
		}

		public BroadcastDawControlSignalMeter()
		{
			InitializeComponent();
		}
	}
}
