using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Builds the sectioned level brush of a meter bar: stable colour up to the caution point,
    /// caution colour up to the warning point and warning colour above it. Break points are fill
    /// fractions of the bar, measured from where the bar starts to fill (bottom or left).
    /// </summary>
    public abstract class MeterBarBrushBuilder
    {
        protected MeterDisplayType m_meterDisplayType;
        protected Orientation m_orientation;

        private Color m_warningColor = Colors.Red;
        private Color m_cautionColor = Colors.Yellow;
        private Color m_stableColor = Colors.LimeGreen;
        private Brush m_barBrush;

        protected MeterBarBrushBuilder(MeterDisplayType type, Orientation orientation)
        {
            m_meterDisplayType = type;
            m_orientation = orientation;
        }

        public Brush GetBarBrush()
        {
            if (m_barBrush == null)
            {
                UpdateBrush();
            }

            return m_barBrush;
        }

        public void SetOrientation(Orientation orientation)
        {
            m_orientation = orientation;
            UpdateBrush();
        }

        public void UpdateBrushColors(Color warning, Color caution, Color stable)
        {
            m_warningColor = warning;
            m_cautionColor = caution;
            m_stableColor = stable;
            UpdateBrush();
        }

        protected abstract void UpdateBrush();

        protected abstract void CallBrushChanged();

        /// <summary>
        /// A disabled point takes no section: the colour below it runs on. With reverse set the
        /// sections run from the far end of the bar.
        /// </summary>
        protected void CreateBrushFromBreakPoints(double warningPoint, double cautionPoint,
                                                  bool warningDisabled, bool cautionDisabled, bool reverse)
        {
            var stops = new GradientStopCollection();
            var below = m_stableColor;
            stops.Add(new GradientStop(below, 0.0));

            if (!cautionDisabled)
            {
                stops.Add(new GradientStop(below, cautionPoint));
                below = m_cautionColor;
                stops.Add(new GradientStop(below, cautionPoint));
            }

            if (!warningDisabled)
            {
                stops.Add(new GradientStop(below, warningPoint));
                below = m_warningColor;
                stops.Add(new GradientStop(below, warningPoint));
            }

            stops.Add(new GradientStop(below, 1.0));

            var start = m_orientation == Orientation.Horizontal ? new System.Windows.Point(0, 0) : new System.Windows.Point(0, 1);
            var end = m_orientation == Orientation.Horizontal ? new System.Windows.Point(1, 0) : new System.Windows.Point(0, 0);
            var brush = reverse ? new LinearGradientBrush(stops, end, start) : new LinearGradientBrush(stops, start, end);
            brush.Freeze();

            m_barBrush = brush;
            CallBrushChanged();
        }
    }
}
