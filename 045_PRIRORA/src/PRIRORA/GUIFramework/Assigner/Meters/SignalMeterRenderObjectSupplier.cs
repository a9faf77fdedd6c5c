/*
 * Creates the bar and peak hold renderers, at most one of each per instance, and keeps them as
 * update interfaces. The bar renderer is kept as IHandlesMeterBarUpdates and the peak hold
 * renderer as IHandlesMeterPeakHoldUpdates. Each create method returns its renderer as a
 * FrameworkElement for the visual tree.
 */
using System.Windows;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class SignalMeterRenderObjectSupplier
    {
        private IHandlesMeterBarUpdates m_barRenderer;
        private IHandlesMeterPeakHoldUpdates m_peakHoldRenderer;

        public IHandlesMeterBarUpdates BarRenderer
        {
            get { return m_barRenderer; }
            private set { m_barRenderer = value; }
        }

        public IHandlesMeterPeakHoldUpdates PeakHoldRenderer
        {
            get { return m_peakHoldRenderer; }
            private set { m_peakHoldRenderer = value; }
        }

        public FrameworkElement CreateSignalMeterBarRenderer()
        {
            // Meant to run once per instance, while BarRenderer is still unset.
            PriroraAssert.Assert(BarRenderer == null);
            // The mask is drawn top to bottom, and the same object is also kept as BarRenderer.
            var renderer = new MeterBarRenderer(MaskDrawDirection.TopToBottom);
            BarRenderer = renderer;

            return renderer;
        }

        public FrameworkElement CreateSignalPeakHoldRenderer()
        {
            // Meant to run once per instance, while PeakHoldRenderer is still unset.
            PriroraAssert.Assert(PeakHoldRenderer == null);
            var renderer = new PeakHoldRenderer();
            PeakHoldRenderer = renderer;

            return renderer;
        }
    }
}
