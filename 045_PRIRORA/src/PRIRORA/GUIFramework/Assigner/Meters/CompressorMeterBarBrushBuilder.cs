using System;
using System.Windows.Controls;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Update the compressor meter bar level brush when its break points (in dB of gain
    /// reduction) change.
    /// </summary>
    public class CompressorMeterBarBrushBuilder : MeterBarBrushBuilder
    {
        private double m_warningDb = -12.0;
        private double m_cautionDb = -6.0;

        public event EventHandler BarBrushChanged;

        public CompressorMeterBarBrushBuilder(MeterDisplayType type)
            : base(type, Orientation.Vertical)
        {
        }

        public void SetBreakPoints(double warningDb, double cautionDb)
        {
            m_warningDb = warningDb;
            m_cautionDb = cautionDb;
            UpdateBrush();
        }

        protected override void UpdateBrush()
        {
            CreateBrushFromBreakPoints(MeterTableScale.GetMeterFill(m_warningDb, m_meterDisplayType),
                                       MeterTableScale.GetMeterFill(m_cautionDb, m_meterDisplayType),
                                       false, false, false);
        }

        protected override void CallBrushChanged()
        {
            BarBrushChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
