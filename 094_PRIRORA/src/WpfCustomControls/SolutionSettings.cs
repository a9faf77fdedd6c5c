/*
 * Runs a mouse drag on Target: CopyTemplate captures the mouse and stores the start point,
 * QuoteLine sends each movement since the last point to Target.ApplyDrag, and EnableAspect
 * releases capture; PublishOutline tells callers when a QuoteLine is due.
 */
using PRIRORA.WpfCustomControls.Modification;
using System.Windows.Input;
using PRIRORA.WpfCustomControls;

namespace WpfCustomControls {
    internal sealed class SolutionSettings<T> : TextFileAttribute<T> where T : System.Windows.UIElement, IDraggable {
        private System.Windows.Point LastPosition { get; set; }

        public SolutionSettings(T e) : base(e) { }

        public bool FreePartition => Mouse.Captured == Target;

        public bool PublishOutline(MouseEventArgs e) => e.LeftButton == MouseButtonState.Pressed && FreePartition && InsertReference;

        public bool CopyTemplate() {
            // Capture already held by Target means a drag is running, so a second start is
            // refused.
            if(FreePartition) return false;

            LastPosition = Mouse.GetPosition(Target);
            if(!Mouse.Capture(Target)) return false;

            Target.Focus();
            return true;
        }

        public bool QuoteLine() {
            if(!FreePartition) return false;

            var currentPosition = Mouse.GetPosition(Target);
            var delta = currentPosition - LastPosition;
            LastPosition = currentPosition;

            // Moving right and moving up both count as positive: moving 5 right and 3 up gives 5 -
            // (-3) = 8.
            var percentageLeft = delta.X - delta.Y;
            Target.ApplyDrag(percentageLeft);

            NavigateContext();

            return true;
        }

        public bool EnableAspect() {
            if(Mouse.Captured != Target) return false;

            Mouse.Capture(null);

            return true;
        }
    }
}
