/*
 * Turns left-button mouse drags into calls to the target's ApplyDrag. BeginDrag records the
 * pointer position and captures the mouse to the target, UpdateDrag applies the movement since the
 * last recorded position, and EndDrag releases capture. Whether a drag is active is read from
 * Mouse.Captured rather than a stored flag.
 */
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
    /// <summary>
    /// 儲存MouseDown和MouseMove事件。只負責儲存和讀取資訊，不做檢測。
    /// </summary>
    internal sealed class MouseDragTracker<T> : DragTrackerBase<T>
        where T : UIElement, IDraggable
    {
        // 狀態
        private Point lastPosition;

        // 屬性
        private Point LastPosition
        {
            get { return lastPosition; }
            set { lastPosition = value; }
        }
        public bool IsCaptured
        {
            get { return Mouse.Captured == Target; }
        }

        // 一般成員函數
        public MouseDragTracker(T target) : base(target) { }
        public bool CanDrag(MouseEventArgs args)
        {
            return args.LeftButton == MouseButtonState.Pressed && IsCaptured && IsIntervalElapsed;
        }
        public bool BeginDrag()
        {
            // An existing capture means a drag is in progress, so the anchor position is not
            // reset.
            if (IsCaptured) { return false; }
            // The position is recorded before capture; if capture fails, the method reports false.
            LastPosition = Mouse.GetPosition(Target);
            if (!Mouse.Capture(Target)) { return false; }
            Target.Focus();
            return true;
        }
        public bool UpdateDrag()
        {
            if (!IsCaptured) { return false; }
            Point position = Mouse.GetPosition(Target);
            Vector delta = position - LastPosition;
            LastPosition = position;
            // Screen Y grows downward, so moving right or up both raise the amount: a delta of (3,
            // -2) gives 5, and (-4, 4) gives -8.
            double amount = delta.X - delta.Y;
            Target.ApplyDrag(amount);
            UpdateTime();
            return true;
        }
        public bool EndDrag()
        {
            if (Mouse.Captured != Target) { return false; }
            Mouse.Capture(null);
            return true;
        }
    }
}
