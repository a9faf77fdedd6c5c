/*
 * Turns a left-button mouse drag into ApplyDrag calls on the target. StartDrag captures the mouse
 * and records its position, UpdateDrag applies the movement since the last position, and EndDrag
 * releases the capture. Whether a drag is active is read from Mouse.Captured rather than stored.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls;

internal sealed class MouseDragHelper<T> : DragHelper<T> where T : UIElement, IDraggable
{
    private Point lastPosition;

    public MouseDragHelper(T target) : base(target)
    {
    }

    public bool IsDragging => Mouse.Captured == Target;

    private Point LastPosition
    {
        get => lastPosition;
        set => lastPosition = value;
    }

    /// <summary>
    /// UpdateDrag itself checks neither the button nor the throttle, so callers gate it with this.
    /// </summary>
    public bool ShouldUpdate(MouseEventArgs e) => e.LeftButton == MouseButtonState.Pressed && IsDragging && IsUpdateDue;

    public bool StartDrag()
    {
        if (IsDragging)
        {
            return false;
        }

        // Recorded before capturing, so the first update measures from the press point.
        LastPosition = Mouse.GetPosition(Target);
        if (!Mouse.Capture(Target))
        {
            return false;
        }

        Target.Focus();

        return true;
    }

    public bool UpdateDrag()
    {
        if (!IsDragging)
        {
            return false;
        }

        Point point = Mouse.GetPosition(Target);
        Vector delta = point - LastPosition;
        LastPosition = point;
        // WPF's Y grows downward, so rightward and upward motion both count as positive; moving 3
        // right and 2 up gives delta (3, -2) and offset 5.
        var offset = delta.X - delta.Y;

        Target.ApplyDrag(offset);

        MarkUpdated();
        return true;
    }

    public bool EndDrag()
    {
        if (Mouse.Captured != Target)
        {
            return false;
        }

        Mouse.Capture(null);

        return true;
    }
}
