namespace WpfCustomControls
{
    using System.Windows;
    using System.Windows.Input;
    using PRIRORA.WpfCustomControls.Modification;

    internal sealed class MouseDragHandler<TTarget> : DragHandler<TTarget> where TTarget : UIElement, IDraggable
    {
        private Point lastPosition;

        public MouseDragHandler(TTarget target) : base(target)
        {
        }

        private Point LastPosition
        {
            get => this.lastPosition;
            set => this.lastPosition = value;
        }

        public bool IsMouseCaptured => Mouse.Captured == this.Target;

        public bool CanMove(MouseEventArgs args) => args.LeftButton == MouseButtonState.Pressed && this.IsMouseCaptured && this.IsUpdateDue;

        public bool BeginDrag()
        {
            if (this.IsMouseCaptured) return false;

            // Recorded before capturing so the first UpdateDrag measures from where the press
            // happened.
            this.LastPosition = Mouse.GetPosition(this.Target);
            if (!Mouse.Capture(this.Target)) return false;

            this.Target.Focus();

            return true;
        }

        public bool UpdateDrag()
        {
            if (!this.IsMouseCaptured) return false;

            var position = Mouse.GetPosition(this.Target);
            var delta = position - this.LastPosition;
            this.LastPosition = position;

            // Screen Y grows downward, so moving right or up both raise the amount: moving 5 right
            // and 3 up gives delta (5, -3) and amount 8.
            var amount = delta.X - delta.Y;
            this.Target.ApplyDrag(amount);

            this.MarkUpdated();

            return true;
        }

        public bool EndDrag()
        {
            if (Mouse.Captured != this.Target) return false;

            Mouse.Capture(null);

            return true;
        }
    }
}
