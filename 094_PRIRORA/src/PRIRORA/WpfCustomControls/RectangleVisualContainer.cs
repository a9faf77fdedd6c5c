/*
 * Owns a single DrawingVisual, attached as a child at construction, and exposes Draw to render a
 * filled, optionally outlined rectangle into it and Clear to render nothing into it.
 */
using System.Windows;
using System.Windows.Media;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.WpfCustomControls.Utils;

namespace PRIRORA.WpfCustomControls
{
    public class RectangleVisualContainer : VisualContainer
    {
        private readonly DrawingVisual rectangleVisual = new DrawingVisual();

        public RectangleVisualContainer()
        {
            AddChild(rectangleVisual);
        }

        public void Draw(Rect rect, Brush fillBrush, Pen edgePen = null)
        {
            DrawingVisualUtils.RenderRectangle(rectangleVisual, fillBrush, edgePen, rect);
        }

        public void Clear()
        {
            DrawingVisualUtils.RenderNothing(rectangleVisual);
        }
    }
}
