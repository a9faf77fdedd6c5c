/*
 * Turns a compressor level into the length of a mask, and an IHandlesMeterBarUpdates renderer
 * draws it. A DispatcherTimer shared by all instances drives UpdateMeter, which refreshes the
 * MeteredCompressorLevel and recomputes the length. The owning control's setters for dimensions,
 * orientation, brushes and bar info are passed to the handler. The handler must be set exactly
 * once, by CreateBarRenderer or SetMaskUpdateHandler, before those setters run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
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
	public class CompressorMeterBarVisualHostInterface : MeterVisualHostInterface
	{
		private readonly MeteredCompressorLevel m_meteredCompressorLevel;

		private const double c_minMaskLength = 0;

		private double m_lastMaskLength;

		private double m_meterWidth;
		private double m_meterHeight;

		private IHandlesMeterBarUpdates m_maskUpdateHandler;

		private const double c_maskChangeDelta = 0.1;

		/// <summary>
		/// This is created by MetersVisualCreator and stays null in design mode.
		/// </summary>
		private static readonly DispatcherTimer s_updateTimer;

		static CompressorMeterBarVisualHostInterface()
		{
			if (!ProcessUtil.IsInDesignMode)
			{
				s_updateTimer = Singleton<MetersVisualCreator>.Instance.CreateDispatcherTimer(MeterSettings.MeterUpdateMs);
			}
		}

		public CompressorMeterBarVisualHostInterface(MeterDisplayType displayType)
		{
			MeterOrientation = Orientation.Vertical;

			m_meteredCompressorLevel = new MeteredCompressorLevel(c_minMaskLength, displayType);
		}

		protected override DispatcherTimer Timer
		{
			get { return s_updateTimer; }
		}

		private MeteredCompressorLevel MeteredLevel
		{
			get { return m_meteredCompressorLevel; }
		}

		public void SetBarMaskBrush(Brush barBrush)
		{
			InvokeOnLocalDispatcher(() => m_maskUpdateHandler.UpdateBarMaskBrush(barBrush));
		}

		public void SetBarBgndBrush(Brush barBrush)
		{
			InvokeOnLocalDispatcher(() => m_maskUpdateHandler.UpdateBarBgndBrush(barBrush));
		}

		public void InitialiseHostedVisuals(VisualWrapper barMaskWrapper)
		{
			Singleton<MetersVisualCreator>.Instance.CreateHostedFrameworkElement(CreateBarRenderer, barMaskWrapper);
		}

		/// <summary>
		/// The assert enforces a single handler, whether it comes from here or from
		/// CreateBarRenderer.
		/// </summary>
		public void SetMaskUpdateHandler(IHandlesMeterBarUpdates maskHandler)
		{
			PriroraAssert.Assert(m_maskUpdateHandler == null);
			m_maskUpdateHandler = maskHandler;
		}

		protected override void InternalSetMeterDisplayType(MeterDisplayType meterDisplayType)
		{
			MeteredLevel.DisplayType = meterDisplayType;
		}

		protected override void InternalSetOrientation(Orientation orientation)
		{
			base.InternalSetOrientation(orientation);
			// Horizontal draws left to right, and any other orientation draws bottom to top.
			m_maskUpdateHandler.UpdateDrawDirection(orientation == Orientation.Horizontal
				? MaskDrawDirection.LeftToRight
				: MaskDrawDirection.BottomToTop);
		}

		protected override void UpdateMeter()
		{
			MeteredLevel.Refresh();
			UpdateMaskLength();
		}

		protected override void InitialiseMeterValue()
		{
			UpdateMaskLength();
		}

		protected override void InternalSetMeterDimensions(double width, double height)
		{
			m_meterWidth = width;
			m_meterHeight = height;
			m_maskUpdateHandler.UpdateMeterBarDimensions(width, height);
		}

		protected override void InternalSetMeterBarInfo(SingleMeterBarInfo[] barInfo)
		{
			// Only the first entry is used. The length is recomputed at once, so the bar does not
			// wait for the next timer tick.
			MeteredLevel.MeterInfo = barInfo[0];
			InitialiseMeterValue();
		}

		/// <summary>
		/// MetersVisualCreator calls this to build the hosted element, and the new renderer also
		/// becomes the mask update handler.
		/// </summary>
		private FrameworkElement CreateBarRenderer()
		{
			PriroraAssert.Assert(m_maskUpdateHandler == null);

			var barRenderer = new MeterBarRenderer(MaskDrawDirection.BottomToTop);
			m_maskUpdateHandler = barRenderer;

			return barRenderer;
		}

		private void UpdateMaskLength()
		{
			double meterFillProportion = MeteredLevel.MeterFillProportion;

			double desiredDimension = MeterOrientation == Orientation.Horizontal ? m_meterWidth : m_meterHeight;
			double maskLengthPlainDouble = meterFillProportion*desiredDimension;

			// The length is clamped to between 0 and the dimension minus 1, then rounded up. With
			// a height of 100: fill 0.333 gives 33.3, which becomes 34; fill 1.2 gives 120, which
			// becomes 99; a negative fill gives 0.
			double maskLength = Math.Ceiling(Math.Max(Math.Min(maskLengthPlainDouble, desiredDimension - 1), 0));

			double maskLengthDelta = Math.Abs(maskLength - m_lastMaskLength);

			// Lengths are whole numbers after Ceiling, so any real change passes the 0.1 threshold
			// and repeats are skipped. m_lastMaskLength starts at 0, so an initial length of 0 is
			// never sent.
			if (maskLengthDelta > c_maskChangeDelta)
			{
				m_lastMaskLength = maskLength;
				m_maskUpdateHandler.UpdateMeterBarLevel(m_lastMaskLength);
			}
		}
	}
}
