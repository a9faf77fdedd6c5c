/*
 * Turns mouse movement into drag amounts for a target. StartDrag records the pointer position and
 * captures the mouse, ProcessDrag passes each movement delta to ApplyDrag and restamps the
 * throttle, and EndDrag releases capture. Whether a drag is in progress depends only on the target
 * holding mouse capture.
 */
namespace WpfCustomControls
{
	using System.Windows;
	using System.Windows.Input;
	using PRIRORA.WpfCustomControls.Modification;

	internal sealed class MouseDragHelper<T> : DragHelperBase<T> where T : UIElement, IDraggable
	{
		public MouseDragHelper(T target) : base(target) { }

		private Point LastPosition { get; set; }

		public bool IsDragging
		{
			get { return Mouse.Captured == Target; }
		}

		public bool CanProcessDrag(MouseEventArgs e)
		{
			return (e.LeftButton == MouseButtonState.Pressed) && this.IsDragging && this.IsUpdateIntervalElapsed;
		}

		public bool StartDrag()
		{
			if (this.IsDragging)
			{
				return false;
			}

			this.LastPosition = Mouse.GetPosition(Target);

			if (!Mouse.Capture(Target))
			{
				return false;
			}

			Target.Focus();

			return true;
		}

		public bool ProcessDrag()
		{
			if (!this.IsDragging)
			{
				return false;
			}

			Point cur = Mouse.GetPosition(Target);
			Vector diff = cur - this.LastPosition;
			this.LastPosition = cur;

			// Moves right and up both count as positive, since screen Y grows downward: 5 right
			// and 3 up (diff.Y = -3) gives 8.
			var dragSize = diff.X - diff.Y;
			Target.ApplyDrag(dragSize);

			this.UpdateTimestamp();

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
}
