/*
 * Makes a menu item swallow a touch release that ends more than VerticalMoveThreshold units above
 * or below its touch-down point, so a vertical drag does not select the item. Both points are
 * measured against the application's main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    public class TouchScrollableMenuItem : MenuItem
    {
        /// <summary>
        /// Static, so one touch-down point is shared by all items; every touch-up clears it.
        /// </summary>
        private static Point? s_menuTouchDownPoint;
        private const int VerticalMoveThreshold = 5;
   
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            base.OnPreviewTouchDown(e);
            s_menuTouchDownPoint = e.GetTouchPoint(Application.Current.MainWindow).Position;
        }

        protected override void OnTouchUp(TouchEventArgs touchEventArgs)
        {
            base.OnTouchUp(touchEventArgs);

            Point tp = touchEventArgs.GetTouchPoint(Application.Current.MainWindow).Position;
            if (IsTouchVerticalMove(tp))
            {
                touchEventArgs.Handled = true;
            }
            s_menuTouchDownPoint = null;
        }

        private bool IsTouchVerticalMove(Point touchUpPoint)
        {
            //only support vertical scrolling (limitation)

            if (s_menuTouchDownPoint != null)
            {
                // Example: down at Y 100 and up at 106 gives 6 > 5, so the release is marked
                // handled. Up at 105 gives exactly 5 and is not.
                if (Math.Abs(touchUpPoint.Y - s_menuTouchDownPoint.Value.Y) > VerticalMoveThreshold)
                {
                    // Touch down point has changed vertically set to handled
                    // suppress the execution to avoid an item selection
                    return true;
                }
            }
            return false;
        }
    }
}
