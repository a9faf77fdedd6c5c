namespace WpfCustomControls
{
	using System;
	using System.Windows;
	using System.Windows.Input;
	using PRIRORA.WpfCustomControls.Modification;

	// This class provides the basic functionality for dragnd drop a control by touch
	// it can only be called from the main thread

	internal sealed class TouchDragHelper<T> : DragHelperBase<T> where T : UIElement, IDraggable
	{
		/// <summary>
		/// Moves larger than FactorStart points are sped up: each further FactorEnd points add 1 to
		/// the factor.
		/// </summary>
		private const double FactorStart = 40.0; // points
		private const double FactorEnd = 10.0; // points
		private const double DefaultScrollViewerHorizontalOffsetDivider = 6.0;

		public TouchDragHelper(T targetControl) : base(targetControl)
		{
		}

		#region Properties

		private TouchPoint LastTouchPoint { get; set; }

		private TouchDevice CurrentTouchDevice { get; set; }

		#endregion // Properties

		#region Methods

		public bool CanProcessDrag(TouchEventArgs e)
		{
			// Only moves from the touch device that started the drag count, and no more often than
			// once every 20 ms.
			return (this.CurrentTouchDevice != null) && (this.CurrentTouchDevice.Id == e.TouchDevice.Id) && (TicksSinceLastUpdate >= MinimumUpdateIntervalInTicks);
		}

		/// <summary>
		/// when the first Touchpoint (TouchDown Event) occured =&gt; Drag started
		/// - Remember the start point and capture the touch device
		/// </summary>
		/// <param name="prevDevice">The previous device.</param>
		/// <returns></returns>
		public bool StartDrag(TouchDevice prevDevice)
		{
			// Only one touch drag at a time; a second finger is refused while a device is held.
			if (this.CurrentTouchDevice != null)
			{
				return false;
			}

			this.LastTouchPoint = prevDevice.GetTouchPoint(Target);

			if (!prevDevice.Capture(Target))
			{
				return false;
			}

			// The device is stored only after capture succeeds, so a failed start leaves the
			// helper free for the next touch.
			this.CurrentTouchDevice = prevDevice;

			Target.Focus();

			return true;
		}

		public bool ProcessDrag()
		{
			if (this.CurrentTouchDevice == null)
			{
				return false;
			}

			TouchPoint cur = this.CurrentTouchDevice.GetTouchPoint(Target);
			Vector diff = cur.Position - this.LastTouchPoint.Position;
			this.LastTouchPoint = cur;
			UpdateTimestamp();

			// Right and up both count as positive, since screen Y grows downwards.
			double dragSize = diff.X - diff.Y;
			double dragSizeAbs = Math.Abs(dragSize);
			double dragFactor = 1.0;
            
			// Worked example: a move of 60 points gives a factor of 1 + (60 - 40) / 10 = 3, so the
			// drag applied is 3 * 60 / 6 = 30.
			if (dragSizeAbs > FactorStart)
			{
				// => speedup drag
				dragFactor += (dragSizeAbs - FactorStart) / FactorEnd;
			}

			// and apply dragging
			Target.ApplyDrag(dragFactor * dragSize / DefaultScrollViewerHorizontalOffsetDivider);

			return true;
		}

		/// <summary>
		/// Ends the drag drop
		/// </summary>
		/// <returns><c>true</c> if drag drop was ended</returns>
		public bool EndDrag()
		{
			if (this.CurrentTouchDevice == null)
			{
				return false;
			}

			// Capture is released before the device is cleared, so it can always be released
			// through the stored reference.
			this.CurrentTouchDevice.Capture(null);
			this.CurrentTouchDevice = null;

			return true;
		}

		#endregion // Methods
	}
}
