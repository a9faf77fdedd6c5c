/*
 * Turns mouse or touch drags into a single signed amount that is passed to the target's ApplyDrag.
 * Each helper captures the input device on the target so that move events keep arriving, then
 * measures how far the pointer moved since the last sample. Both helpers share a base that holds
 * the target and the Stopwatch time of the last applied update, and callers check ShouldUpdate
 * before UpdateDrag to limit updates to one per 20 ms. The expected order is BeginDrag, then
 * UpdateDrag for each move, then EndDrag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PRIRORA.WpfCustomControls.Modification;

namespace WpfCustomControls
{
	internal sealed class MouseDragHelper<TTarget> : DragHelperBase<TTarget> where TTarget : UIElement, IDraggable
	{
		private Point lastPosition;

		public MouseDragHelper(TTarget target) : base(target)
		{
		}

		private Point LastPosition
		{
			get
			{
				return lastPosition;
			}
			set
			{
				lastPosition = value;
			}
		}

		public bool IsDragging
		{
			get
			{
				// The dragging state comes from mouse capture and is not stored, so if capture is
				// lost anywhere, the drag stops.
				return Mouse.Captured == (IInputElement)Target;
			}
		}

		public bool ShouldUpdate(MouseEventArgs args)
		{
			return args.LeftButton == MouseButtonState.Pressed && IsDragging && IsUpdateDue;
		}

		public bool BeginDrag()
		{
			if (IsDragging)
			{
				return false;
			}
			// The start position is recorded first so the first UpdateDrag measures from the press
			// point.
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
			Point position = Mouse.GetPosition(Target);
			Vector delta = position - LastPosition;
			LastPosition = position;
			// Moving right or up both raise the amount, because WPF's Y axis grows downward. For
			// example, moving 5 right and 3 up gives a delta of (5, -3) and an amount of 8.
			double amount = delta.X - delta.Y;
			Target.ApplyDrag(amount);
			MarkUpdated();
			return true;
		}

		public bool EndDrag()
		{
			if (Mouse.Captured != (IInputElement)Target)
			{
				return false;
			}
			// Releasing capture makes IsDragging false, which ends the drag.
			Mouse.Capture(null);
			return true;
		}
	}
	internal sealed class TouchDragHelper<TTarget> : DragHelperBase<TTarget> where TTarget : UIElement, IDraggable
	{
		private const double AccelerationThreshold = 40d;

		private const double AccelerationDivisor = 10d;

		private const double TouchDragDivisor = 6d;

		private TouchPoint lastTouchPoint;

		private TouchDevice currentTouchDevice;

		public TouchDragHelper(TTarget target) : base(target)
		{
		}

		private TouchPoint LastTouchPoint
		{
			get
			{
				return lastTouchPoint;
			}
			set
			{
				lastTouchPoint = value;
			}
		}

		private TouchDevice CurrentTouchDevice
		{
			get
			{
				return currentTouchDevice;
			}
			set
			{
				currentTouchDevice = value;
			}
		}

		public bool ShouldUpdate(TouchEventArgs args)
		{
			// Only the device that began the drag drives updates, so other fingers are ignored.
			// The throttle is the same one IsUpdateDue applies.
			return CurrentTouchDevice != null && CurrentTouchDevice.Id == args.TouchDevice.Id && TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks;
		}

		public bool BeginDrag(TouchDevice device)
		{
			// Only one touch device is tracked at a time, and another can't start a drag until
			// EndDrag clears this one.
			if (CurrentTouchDevice != null)
			{
				return false;
			}
			LastTouchPoint = device.GetTouchPoint(Target);
			if (!device.Capture(Target))
			{
				return false;
			}
			CurrentTouchDevice = device;
			Target.Focus();
			return true;
		}

		public bool UpdateDrag()
		{
			if (CurrentTouchDevice == null)
			{
				return false;
			}
			TouchPoint touchPoint = CurrentTouchDevice.GetTouchPoint(Target);
			Vector delta = touchPoint.Position - LastTouchPoint.Position;
			LastTouchPoint = touchPoint;
			MarkUpdated();
			double amount = delta.X - delta.Y;
			// Large moves are accelerated while keeping their sign. An amount of 50 gives a factor
			// of 1 + (50 - 40) / 10 = 2, so 2 * 50 / 6 ≈ 16.7 is applied. An amount of 30 stays at
			// 30 / 6 = 5.
			double magnitude = Math.Abs(amount);
			double factor = 1d;
			if (magnitude > AccelerationThreshold)
			{
				factor += (magnitude - AccelerationThreshold) / AccelerationDivisor;
			}
			Target.ApplyDrag(factor * amount / TouchDragDivisor);
			return true;
		}

		public bool EndDrag()
		{
			if (CurrentTouchDevice == null)
			{
				return false;
			}
			CurrentTouchDevice.Capture(null);
			// Clearing the device lets the next BeginDrag accept any touch device.
			CurrentTouchDevice = null;
			return true;
		}
	}
	internal abstract class DragHelperBase<TTarget> : IDisposable where TTarget : UIElement, IDraggable
	{
		private TTarget target;

		private long timeOfLastUpdateInTicks;

		protected DragHelperBase(TTarget target)
		{
			Target = target;
			// Because the clock starts at construction, updates are held off until one interval
			// has passed after the helper is created.
			MarkUpdated();
		}

		public static long CurrentTimeInTicks
		{
			get
			{
				return System.Diagnostics.Stopwatch.GetTimestamp();
			}
		}

		public static double MinimumUpdateIntervalInTicks
		{
			get
			{
				// This is 0.02 of the Stopwatch ticks per second, which is 20 ms.
				return System.Diagnostics.Stopwatch.Frequency * 0.02;
			}
		}

		public TTarget Target
		{
			get
			{
				return target;
			}
			private set
			{
				target = value;
			}
		}

		public long TimeOfLastUpdateInTicks
		{
			get
			{
				return timeOfLastUpdateInTicks;
			}
			private set
			{
				timeOfLastUpdateInTicks = value;
			}
		}

		public long TicksSinceLastUpdate
		{
			get
			{
				return CurrentTimeInTicks - TimeOfLastUpdateInTicks;
			}
		}

		public bool IsUpdateDue
		{
			get
			{
				return TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks;
			}
		}

		protected void MarkUpdated()
		{
			TimeOfLastUpdateInTicks = CurrentTimeInTicks;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Target = default(TTarget);
			}
		}
	}
}
