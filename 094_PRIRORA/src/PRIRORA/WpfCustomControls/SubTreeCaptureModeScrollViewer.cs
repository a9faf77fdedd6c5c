/*
 * Scroll viewer that turns element-mode touch capture on itself into subtree-mode capture, so its
 * child elements still receive that touch's events.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    public class SubTreeCaptureModeScrollViewer : ScrollViewer
    {
        #region Touch Input Events

        protected override void OnGotTouchCapture(TouchEventArgs e)
        {
            base.OnGotTouchCapture(e);

            // The recapture raises this event again in SubTree mode, so the check stops it from
            // repeating.
            if (e.TouchDevice.CaptureMode == CaptureMode.Element)
            {
                ReleaseTouchCapture(e.TouchDevice);
                e.TouchDevice.Capture(this, CaptureMode.SubTree);
            }
        }

        #endregion
    }
}
