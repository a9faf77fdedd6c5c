using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.Platform.ProcessUtil;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// A visual host interface for a meter bar displaying the Broadcast Daw Control meter signal.
	/// </summary>
	public class DawSignalMeterBarVisualHostInterface : MeterVisualHostInterface
	{
		/// <summary>
		/// One timer is shared by all instances. It stays null in design mode.
		/// </summary>
		private static readonly DispatcherTimer s_updateTimer;
		private readonly DawMeterUpdater m_dawMeterUpdater;
		private readonly DawSignalMeterRenderObjectSupplier m_dawSignalMeterRenderObjectSupplier;

		static DawSignalMeterBarVisualHostInterface()
		{
			if (!ProcessUtil.IsInDesignMode)
			{
				s_updateTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
			}
		}

		public DawSignalMeterBarVisualHostInterface(
			int numSegments,
			VisualWrapper barVisualWrapper,
			IHandlesMeterOverloadUpdates overload)
		{
			m_dawMeterUpdater = new DawMeterUpdater(numSegments);
			m_dawSignalMeterRenderObjectSupplier = new DawSignalMeterRenderObjectSupplier(numSegments);
			InitialiseMeterRenderer(barVisualWrapper, overload);
		}

		#region Properties

		protected override DispatcherTimer Timer
		{
			get { return s_updateTimer; }
		}

		#endregion Properties

		#region Public Properties

		public void UpdateSegmentMargin(Thickness segmentsSpacing)
		{
			InvokeOnLocalDispatcher(() =>
				m_dawSignalMeterRenderObjectSupplier.DawMeterRenderer.UpdateSegmentMargin(
					segmentsSpacing));
		}

		/// <summary>
		/// This takes effect on the next update that changes the lit, peak or overload state.
		/// </summary>
		public void SetDisplayOverload(bool showOverload)
		{
			m_dawMeterUpdater.SetDisplayOverload(showOverload);
		}

		public void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush bgndBrush)
		{
			InvokeOnLocalDispatcher(() =>
				m_dawSignalMeterRenderObjectSupplier.DawMeterRenderer.UpdateSegmentBrushes(
					segmentBrushes,
					bgndBrush));
		}

		#endregion Public Properties

		#region Public Methods

		private void InitialiseMeterRenderer(
			VisualWrapper barVisualWrapper,
			IHandlesMeterOverloadUpdates overload)
		{
			Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(
				m_dawSignalMeterRenderObjectSupplier.CreateSegmentedDawMeterRenderer,
				barVisualWrapper);

			// Problem: When SegmentedDawMeterBarInterface created, the SegmentedDawMeterRenderer is not. The
			// problem arises because VisualWrapper doesn't have a readable Control property right away after
			// the constructor, and the Dispatcher is what is doing the set. So you have to asynchronously wait.
			Singleton<MetersVisualCreator>.Instance.MetersDispatcher.BeginInvoke(
				((System.Action) (() =>
					{
						// Until this posted action runs, the updater has no handlers. Readings
						// taken before then are tracked but not shown.
						m_dawMeterUpdater.SetDawMeterUpdateHandler(
							m_dawSignalMeterRenderObjectSupplier.DawMeterRenderer);
						m_dawMeterUpdater.SetOverloadHandler(overload);	
					})));
		}

		protected override void UpdateMeter()
		{
			m_dawMeterUpdater.RefreshAndUpdate();
		}

		/// <summary>
		/// Setting an initial value is simply a full refresh.
		/// </summary>
		protected override void InitialiseMeterValue()
		{
			UpdateMeter();
		}

		protected override void InternalSetMeterDimensions(double width, double height)
		{
			// The renderer must already exist here, because DawMeterRenderer is used without a
			// null check.
			m_dawSignalMeterRenderObjectSupplier.DawMeterRenderer.UpdateMeterDimensions(width, height);
		}

		protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
		{
			// Only the first entry is used. An empty array reaches the updater as the default
			// value instead of throwing.
			m_dawMeterUpdater.SetMeterBarInfo(barInfo.FirstOrDefault());
		}

		[SuppressMessage("Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "float",
			Justification="float is Dsp input")]
		protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
		{
			// we only have one type of mask - this holds to float-driven level, like the Gain Reduction Meter
		}

		#endregion Public Methods
	}
}
