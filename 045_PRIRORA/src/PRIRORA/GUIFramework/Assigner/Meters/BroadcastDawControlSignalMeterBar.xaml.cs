/*
 * Connects the segmented DAW signal meter to its visual host interface. The constructor hooks the
 * load, unload and visibility events and passes this control in as the overload handler, so
 * overload changes come back here to set Overload.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public partial class BroadcastDawControlSignalMeterBar : DawControlSignalMeterBar, IHandlesMeterOverloadUpdates
	{
		public BroadcastDawControlSignalMeterBar()
		{
			TryCreateStaticBrushes();
			InitializeComponent();

			Loaded += OnControlLoaded;
			Unloaded += OnControlUnloaded;
			IsVisibleChanged += OnControlVisibleChanged;

			BarVisualHostInterface = new DawSignalMeterBarVisualHostInterface(
				NumMeterSegments,
				ToPPMFrame,
				this);
		}

		protected override Size GetBarRenderSize()
		{
			return new Size(MeterArea.ActualWidth, MeterArea.ActualHeight);
		}

		#region IHandlesMeterOverloadUpdates
		/// <summary>
		/// BeginInvoke queues the assignment on this control's own Dispatcher and returns without
		/// waiting, so Overload is set on the thread that owns the control, whichever thread
		/// reports the state.
		/// </summary>
		void IHandlesMeterOverloadUpdates.UpdateOverloadState(bool overload)
		{
			Dispatcher.BeginInvoke(
				((Action) (() =>  Overload = overload)));
		}
		#endregion
	}
}
