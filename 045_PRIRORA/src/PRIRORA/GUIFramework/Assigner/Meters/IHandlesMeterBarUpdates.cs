/*
 * Contract for a bar meter view: callers push the fill level, the size, the mask's draw direction,
 * and the mask and background brushes as separate updates.
 */
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesMeterBarUpdates
    {
        void UpdateMeterBarLevel(double newlevel);
        void UpdateMeterBarDimensions(double width, double height);
        void UpdateDrawDirection(MaskDrawDirection direction);
        void UpdateBarMaskBrush(Brush newBrush);
        void UpdateBarBgndBrush(Brush newBrush);
    }

    public enum MaskDrawDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
