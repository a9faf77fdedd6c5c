using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.WpfCustomControls {
    public class InteractiveSelectionContentControl : SelectionContentControl {

        public InteractiveSelectionContentControl() {

        }

        public bool AlreadySelected { get; private set; }

        protected override void IsSelectedPropertyChanged() {

            if (!IsSelected) {

                // AlreadySelected is cleared whenever the control is deselected, so a stale mark
                // cannot deselect it on a later press.
                AlreadySelected = false;

            }

            base.IsSelectedPropertyChanged();
        }

        protected override void OnPreviewMouseDown(
            MouseButtonEventArgs e ) {

            // A press promoted from touch was already handled by the touch down.
            if (e.StylusDevice?.TabletDevice?.Type != TabletDeviceType.Touch) {
                doPreviewPress();
            }

            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewTouchDown(
            TouchEventArgs e) {

            doPreviewPress();

            base.OnPreviewTouchDown(e);
        }

        /// <summary>
        /// Changed so that when a control is selected and the mouse button is pressed down, the AlreadySelected property
        /// is set to true (so that then in the OnMouseUp event handler the IsSelected property value will toggled back off to false).
        /// 
        /// But, if an item is selected and PreviewMouseDown occurs, IsSelected will be toggled "off" already at this point;  then
        /// when such control gets a MouseUp event, the IsSelected property will be set back "on" to true -- not the behavior we see from the
        /// conventional ToggleButton.
        /// </summary>
        private void doPreviewPress() {

            // Pressing an unselected control selects it immediately; pressing a selected one only
            // marks it so that the matching up event can deselect it.
            if (!IsSelected) {

                IsSelected = true;

            }
            else {

                AlreadySelected = true;

            }

        }

        /// <summary>
        /// Notes:  This "on mouse up" event ultimately toggles off/on ("unregisters" / "registers") the control from the PanelAppBar object that ultimately
        /// owns the grouping.
        /// 
        /// Important Question:  Where / how does the selection get toggled off if the control gets clicked again?  OH, I think I see, the PreviewMouseDown
        /// handler is triggered BEFORE the MouseUp event gets thrown, so this also already toggles the control off, but then the code in here will toggle it back on...
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(
            MouseButtonEventArgs e) {

            var point =
                e.MouseDevice.GetPosition(this);

            handlePress(point);

            base.OnMouseUp(e);
        }

        protected override void OnTouchUp(
            TouchEventArgs e) {

            var touchPoint =
                e.GetTouchPoint(this);

            handlePress(touchPoint.Position);

            base.OnTouchUp(e);
        }

        private void handlePress(Point point) {

            // An up event outside the control's bounds cancels the deselect, so sliding off keeps
            // the selection.
            if (point.X < 0 ||
                point.Y < 0 ||
                point.X > ActualWidth ||
                point.Y > ActualHeight) {

                return;
            }

            // The up event that ends a drag must not toggle the selection.
            if (PriroraDragDrop.PriroraDragDrop.GetIsUndergoingDrag(this)) {
                return;
            }

            if (AlreadySelected) {

                IsSelected = false;

                AlreadySelected = false;
            }
        }


    }
}
