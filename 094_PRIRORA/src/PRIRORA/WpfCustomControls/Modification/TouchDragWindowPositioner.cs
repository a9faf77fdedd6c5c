/*
 * Moves a window by dragging it with one finger. BeginDrag captures the touch device and remembers
 * its id and start point. UpdateDrag shifts the window by each new increment, but only for that
 * same device. EndDrag releases capture and clears the id. Touch points are converted to screen
 * coordinates when ProcessUtil reports a console session or one is pretended.
 */
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls.Modification
{
    public class TouchDragWindowPositioner
    {
        /// <summary>
        /// A sentinel id meaning that no device is dragging. DragUnderway and
        /// DeviceIsPerformingDrag both compare against it.
        /// </summary>
        private const int nonexisting = -1;
        private Point LastTouchPoint;

        private readonly Window Target;

        private int currentTouchDeviceId = nonexisting;

        public TouchDragWindowPositioner(Window target)
        {
            Target = target;
        }

        private static bool ShouldConvertToScreenCoordinates =>
            PRIRORA.UtilsLib.ProcessUtil.IsOnAConsole || PRIRORA.UtilsLib.ProcessUtil.PretendOnAConsole;

        public bool DragUnderway => currentTouchDeviceId != nonexisting;

        public bool DeviceIsPerformingDrag(TouchDevice touchDevice)
        {
            return currentTouchDeviceId != nonexisting &&
                currentTouchDeviceId == touchDevice.Id;
        }

        private Point GetTouchPoint(TouchEventArgs touchArgs, IInputElement inputElement)
        {
            Point touchPoint = touchArgs.GetTouchPoint(inputElement).Position;
            if (!ShouldConvertToScreenCoordinates)
            {
                return touchPoint;
            }
            // Screen coordinates do not shift when the window moves, so UpdateDrag can store the
            // raw point as the next reference.
            return Target.PointToScreen(touchPoint);
        }

        public bool BeginDrag(TouchEventArgs touchArgs, IInputElement inputElement)
        {
            // Only one drag at a time, so a second finger is refused while a drag is active.
            if (DragUnderway)
            {
                return false;
            }

            // If capture fails, no state is changed and the caller gets false.
            if (!touchArgs.TouchDevice.Capture(inputElement))
            {
                return false;
            }

            currentTouchDeviceId = touchArgs.TouchDevice.Id;
            LastTouchPoint = GetTouchPoint(touchArgs, inputElement);

            return true;
        }

        public bool UpdateDrag(TouchEventArgs touchArgs, IInputElement inputElement)
        {
            if (!DeviceIsPerformingDrag(touchArgs.TouchDevice))
            {
                return false;
            }
            Point touchPoint = GetTouchPoint(touchArgs, inputElement);
            // The offset since the previous event. It is added to Left and Top in MoveTarget.
            Vector Position = touchPoint - LastTouchPoint;
            MoveTarget(Position);
            // The last point is updated after the move, so each event applies only its own
            // increment; relative to the moved window the grab point stays where it was.
            LastTouchPoint = ShouldConvertToScreenCoordinates ? touchPoint : touchPoint - Position;
            return true;
        }

        public bool EndDrag(TouchEventArgs touchArgs)
        {
            if (!DeviceIsPerformingDrag(touchArgs.TouchDevice))
            {
                return false;
            }

            // Releasing capture before clearing the id lets the element stop receiving this
            // device's events.
            touchArgs.TouchDevice.Capture(null);
            currentTouchDeviceId = nonexisting;

            return true;
        }

        private void MoveTarget(Vector Position)
        {
            Target.Left += Position.X;
            Target.Top += Position.Y;
        }

    }
}
