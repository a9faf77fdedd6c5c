/*
 * Creates the segmented DAW meter renderer on request and keeps it so callers can reach it through
 * DawMeterRenderer. DawMeterRenderer is null until CreateSegmentedDawMeterRenderer has run.
 */
using System.Windows;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// Provides a render object for a DAW signal meter.
	/// </summary>
	public class DawSignalMeterRenderObjectSupplier
	{
		private readonly int m_numMeterSegments;

		private IHandlesSegmentedDawMeterUpdates m_meterRenderer;

		public DawSignalMeterRenderObjectSupplier(int numMeterSegments)
		{
			m_numMeterSegments = numMeterSegments;
		}

		public IHandlesSegmentedDawMeterUpdates DawMeterRenderer
		{
			get { return m_meterRenderer; }
			private set { m_meterRenderer = value; }
		}

		/// <summary>
		/// This is asserted to run only once. It returns the same object it stores as
		/// DawMeterRenderer.
		/// </summary>
		public FrameworkElement CreateSegmentedDawMeterRenderer()
		{
			PriroraAssert.Assert(DawMeterRenderer == null);

			var meterRenderer = new SegmentedDawMeterRenderer(m_numMeterSegments);
			DawMeterRenderer = meterRenderer;

			return meterRenderer;
		}
	}
}
