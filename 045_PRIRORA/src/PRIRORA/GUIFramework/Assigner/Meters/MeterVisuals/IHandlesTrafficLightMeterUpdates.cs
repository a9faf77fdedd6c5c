/*
 * Contract for a three-rectangle traffic-light meter view; TrafficLightMeterRenderer implements
 * it, taking orientation, size, per-rectangle brushes and per-rectangle opacities as separate
 * updates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public interface IHandlesTrafficLightMeterUpdates
    {
        void UpdateOrientation(Orientation meterOrientation);
        void UpdateMeterDimensions(double width, double height);
        void UpdateRectangleBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush);
        void UpdateRectangleOpacities(double closedOpacity, double transitionOpacity, double openOpacity);
    }
}
