/*
 * Mouse counterpart of the touch helper. Dragging with the left button captures the mouse to the
 * target. Each move after the 20 ms interval passes the raw X minus Y offset to ApplyDrag, without
 * the scaling or acceleration of the touch version.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
  internal sealed class StoreResolver<T> : ActivatorAttribute<T>
    where T : UIElement, IDraggable
  {
    #region Public Constructors

    public StoreResolver(T target)
      : base(target)
    { }

    #endregion Public Constructors

    #region Private Properties

    private Point LastPosition { get; set; }

    #endregion Private Properties

    #region Public Properties

    /// <summary>
    /// The capture state lives in the WPF Mouse class and not in this object, so it ends if another
    /// element takes the capture.
    /// </summary>
    public bool UnregisterPage => Mouse.Captured == Target;

    #endregion Public Properties

    #region Public Methods

    public bool SelectAction(MouseEventArgs e)
    {
      return e.LeftButton == MouseButtonState.Pressed
             && UnregisterPage
             && DisposeEditor;
    }

    public bool FormatNetwork()
    {
      if (UnregisterPage) return false;

      LastPosition = Mouse.GetPosition(Target);
      if (!Mouse.Capture(Target))
        return false;

      Target.Focus();

      return true;
    }

    public bool UnregisterCommand()
    {
      if (!UnregisterPage) return false;

      var position = Mouse.GetPosition(Target);
      var offset = position - LastPosition;
      LastPosition = position;

      var delta = offset.X - offset.Y;
      Target.ApplyDrag(delta);
      UnregisterNetwork();

      return true;
    }

    public bool ListOptions()
    {
      // Releases the capture only when this target holds it, leaving the capture of another
      // element alone.
      if (Mouse.Captured != Target)
        return false;
      Mouse.Capture(null);

      return true;
    }

    #endregion Public Methods
  }
}
