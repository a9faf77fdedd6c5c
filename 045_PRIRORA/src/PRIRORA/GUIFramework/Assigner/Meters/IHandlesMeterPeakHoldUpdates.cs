/*
 * Contract for a peak-hold line view that receives its level, size and line brush separately.
 */
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesMeterPeakHoldUpdates
    {
        void UpdatePeakHoldLevel(double peakHoldLevel);
        void UpdatePeakHoldDimensions(double width, double height);
        void UpdatePeakHoldLineBrush(Brush brush);
    }
}
