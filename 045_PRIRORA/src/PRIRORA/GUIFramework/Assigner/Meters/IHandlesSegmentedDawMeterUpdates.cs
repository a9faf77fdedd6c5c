/*
 * Contract for a segmented meter view that receives segment and background brushes, per-segment
 * on/off states, the segment margin and the overall size.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesSegmentedDawMeterUpdates
    {
        void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush backgroundBrush);
        void UpdateSegmentLedStates(bool[] segmentStates);
        void UpdateSegmentMargin(Thickness thickness);
        void UpdateMeterDimensions(double width, double height);
    }
}
