/*
 * Contract for a two-state indicator view: callers switch it on or off and set per-state
 * background brushes, text brushes and text, plus font and render size.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public interface IHandlesOnOffIndicatorUpdates
    {
        void UpdateIndicatorState(bool on);
        void UpdateBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush);
        void UpdateFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize);
        void UpdateRenderDimensions(double width, double height);
        void UpdateIndicatorText(string onText, string offText);
    }
}
