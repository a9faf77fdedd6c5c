/*
 * Turns a left-button mouse drag on the target into single-axis drag steps. OrderActivity starts a
 * drag by recording the pointer position and capturing the mouse. SearchProject tells whether a
 * move event should be handled. ClosePage applies the movement since the last call, and ViewDialog
 * ends the drag by releasing capture. Whether the target holds mouse capture marks whether a drag
 * is in progress.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    internal sealed class GroupLayoutMenuItemManager<T> : OutlineProviderMenuItemManager<T>
        where T : UIElement, IDraggable
    {
        public GroupLayoutMenuItemManager(T target)
            : base(target)
        {
        }

        private Point LastPosition { get; set; }

        public bool FormatVector => Mouse.Captured == Target;

        public bool SearchProject(MouseEventArgs value)
        {
            // A move counts only while the button is down, the target holds capture and the
            // base-class throttle interval has passed.
            return value.LeftButton == MouseButtonState.Pressed
                && FormatVector
                && DisableClient;
        }

        public bool OrderActivity()
        {
            if (FormatVector)
            {
                return false;
            }

            LastPosition = Mouse.GetPosition(Target);

            if (!Mouse.Capture(Target))
            {
                return false;
            }

            Target.Focus();

            return true;
        }

        public bool ClosePage()
        {
            if (!FormatVector)
            {
                return false;
            }

            Point location = Mouse.GetPosition(Target);
            Vector movement = location - LastPosition;
            LastPosition = location;

            // Right and up both count as positive, so a move of 5 px right and 3 px up gives 5 -
            // (-3) = 8.
            double projectMove = movement.X - movement.Y;

            Target.ApplyDrag(projectMove);

            ListPackage();

            return true;
        }

        public bool ViewDialog()
        {
            if (Mouse.Captured != Target)
            {
                return false;
            }

            Mouse.Capture(null);
            return true;
        }
    }
}
