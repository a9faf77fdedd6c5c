/*
 * Turns left-button mouse drags on the target into one-dimensional offsets passed to ApplyDrag.
 * StartDrag captures the mouse, CanUpdate gates each move on the button, capture and the 20 ms
 * throttle, UpdateDrag applies the movement since the previous call, and EndDrag releases capture.
 */
namespace WpfCustomControls;

using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

internal sealed class MouseDragHelper<T> : DragHelper<T>
      where T : UIElement, IDraggable
{
    #region Fields

    private Point lastPosition;

    #endregion Fields

    #region Constructors

    public MouseDragHelper(T target)
        : base(target)
    {
    }

    #endregion Constructors

    #region Properties

    private Point LastPosition
    {
        get => lastPosition;
        set => lastPosition = value;
    }

    /// <summary>
    /// Capture ownership is the only drag state, so a drag also ends if capture is lost elsewhere.
    /// </summary>
    public bool IsCaptured=>object.ReferenceEquals(Mouse.Captured, Target);

    #endregion Properties

    #region Methods

    public bool CanUpdate(MouseEventArgs e) => e.LeftButton == MouseButtonState.Pressed && this.IsCaptured && this.IsUpdateDue;

    public bool StartDrag()
    {
        if (this.IsCaptured)
        {
            return false;
        }

        // The press point is recorded before capturing, so the first update measures movement from
        // where the drag began.
        this.LastPosition = Mouse.GetPosition(this.Target);
        if (!Mouse.Capture(this.Target))
        {
            return false;
        }

        var target = this.Target;
        target.Focus();
        return true;
    }

    public bool UpdateDrag()
    {
        if (!this.IsCaptured)
        {
            return false;
        }

        var position = Mouse.GetPosition(this.Target);
        var delta = position - this.LastPosition;
        this.LastPosition = position;
        // Screen Y grows downward, so moving right or up both increase the offset: for example, 5
        // right and 3 up gives 5 − (−3) = 8.
        var moveOffset = delta.X - delta.Y;
        var target = this.Target;
        target.ApplyDrag(moveOffset);

        this.MarkUpdated();
        return true;
    }

    public bool EndDrag()
    {
        // Capture is released only if this target holds it, leaving another element's capture
        // untouched.
        if (!object.ReferenceEquals(Mouse.Captured, this.Target))
        {
            return false;
        }

        Mouse.Capture(null);
        return true;
    }
    #endregion Methods
}
