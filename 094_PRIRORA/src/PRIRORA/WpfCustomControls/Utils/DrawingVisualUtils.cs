/*
 * Factory and extension helpers that draw a single primitive into a DrawingVisual. Each Render
 * method opens the visual's drawing context, makes one draw call, and closes the context when its
 * using block ends. Every call therefore replaces whatever the visual showed before instead of
 * adding to it.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls.Utils {
    public static class DrawingVisualUtils {
        /// <summary>
        /// Returns a new visual, the same as calling RenderRectangle on a fresh DrawingVisual.
        /// </summary>
        public static DrawingVisual MakeRectangle(Brush brush, Pen pen, Rect rect) {
            var visual = new DrawingVisual();
            visual.RenderRectangle(brush, pen, rect);
            return visual;
        }

        public static DrawingVisual MakeBitmap(ImageSource img, Rect rect) {
            var visual = new DrawingVisual();
            visual.RenderBitmap(img, rect);
            return visual;
        }

        public static void RenderBitmap(
          this DrawingVisual visual,
          ImageSource img,
          Rect rect) {
            // Disposing the context commits the drawing, and only then does the visual's content
            // change.
            using (var visualDrawingContext = visual.RenderOpen())
                visualDrawingContext.DrawImage(img, rect);
        }

        public static void RenderRectangle(
          this DrawingVisual visual,
          Brush brush,
          Pen pen,
          Rect rect) {
            using (var visualDrawingContext = visual.RenderOpen())
                visualDrawingContext.DrawRectangle(brush, pen, rect);
        }

        public static void RenderText(
          this DrawingVisual visual,
          FormattedText text,
          Point pt) {
            using (var visualDrawingContext = visual.RenderOpen())
                visualDrawingContext.DrawText(text, pt);
        }

        public static void RenderGeometry(
          this DrawingVisual visual,
          Geometry geometry,
          Brush brush,
          Pen pen,
          Rect rect) {
            // The brush fills the geometry and the pen outlines it, at the coordinates the
            // geometry already holds.
            using (var visualDrawingContext = visual.RenderOpen())
                visualDrawingContext.DrawGeometry(brush, pen, geometry);
        }

        public static void RenderNothing(this DrawingVisual visual) {
            // Opening and closing the context with no draw calls clears the visual, leaving it
            // with no content.
            using (visual.RenderOpen())
            {
            }
        }
    }
}
