/*
 * Builds the vertical bar brush from the section break points of its display type. It raises
 * BarBrushChanged when the base class reports that the brush changed.
 */
using System;
using System.Windows.Controls;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Update the meterbar level brush when the underlying meter scaling is changed
    /// </summary>
    public class SignalMeterBarBrushBuilder : MeterBarBrushBuilder
    {
        public event EventHandler BarBrushChanged;
        public SignalMeterBarBrushBuilder(
                                          MeterDisplayType type)
            : base(type, Orientation.Vertical)
        {
        }

        protected override void UpdateBrush()
        {
            // Break points are looked up for the display type given to the constructor. Warning
            // and caution points, with their disabled counterparts, shape the brush sections.
            var sbp = MeterBreakPointDisplayValues.GetSectionBreakPoints(m_meterDisplayType);
            CreateBrushFromBreakPoints(sbp.WarningPoint, sbp.CautionPoint, sbp.WarningPointDisabled, sbp.CautionPointDisabled, false);
        }

        /// <summary>
        /// Raises BarBrushChanged with EventArgs.Empty to let listeners repaint. Nothing is raised
        /// when there are no subscribers.
        /// </summary>
        protected override void CallBrushChanged()
        {
            if (BarBrushChanged != null)
            {
                BarBrushChanged(this, EventArgs.Empty);
            }
        }

        public void SubscribeToBreakPointUpdates()
        {
        }

        public void UnsubscribeToBreakPointUpdates()
        {
        }
    }
}
